/*
 * Base for results; IsError is true whenever Error holds non-whitespace text.
 */
namespace TempoMobile.Core.Models.OpenID
{
	public abstract class Result
	{
		public virtual bool IsError => !string.IsNullOrWhiteSpace(Error);
		public virtual string Error { get; set; }
	}
}

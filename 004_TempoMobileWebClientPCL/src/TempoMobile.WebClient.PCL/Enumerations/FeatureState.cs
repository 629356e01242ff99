/*
 * Feature availability states; Enabled is an alias of Available, sharing the value 1.
 */
namespace TempoMobile.WebClient.PCL.Enumerations
{
	public enum FeatureState
	{
		NotAvailable = 0,
		Available = 1,
		Break = 2,
		Enabled = Available,
	}
}

/*
 * Five return-key kinds; Done is 0, so an unset value reads as Done.
 */
namespace TempoMobile.Core.Enumerations
{
    public enum ReturnKeyType
    {
        Done,
        Go,
        Next,
        Search,
        Send
    }
}

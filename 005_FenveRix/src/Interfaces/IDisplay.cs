namespace FenveRix.Interfaces
{
    public interface IDisplay
    {
        double ValueInDpi(double value);
    }
}

/*
 * Asynchronous recalculation of pending validations, plus a synchronous reset.
 */
using System.Threading.Tasks;

namespace TempoMobile.Services
{
    public interface IValidationsService
    {
        Task RecalculatePendingValidationsAsync();
        void ResetValidationsPendientes();
    }
}

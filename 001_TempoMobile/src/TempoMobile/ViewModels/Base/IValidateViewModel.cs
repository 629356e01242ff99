/*
 * Contract pairing a Validate method with settable IsValid and Errors members.
 */
using System.Collections.Generic;

namespace TempoMobile.ViewModels.Base
{
    public interface IValidateViewModel
    {
        bool IsValid { get; set; }
        List<string> Errors { get; set; }

        void Validate();
    }
}

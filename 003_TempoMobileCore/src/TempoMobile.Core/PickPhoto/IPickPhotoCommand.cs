/*
 * Supplies an ICommand for starting a photo pick.
 */
using System.Windows.Input;

namespace TempoMobile.Core.PickPhoto
{
    public interface IPickPhotoCommand
    {
        ICommand GetCommand();
    }
}

/*
 * Values start at 1, so default(PickPhotoType) matches no member.
 */
namespace TempoMobile.Core.PickPhoto
{
    public enum PickPhotoType
    {
        Camara = 1,
        Galeria = 2,
    }
}

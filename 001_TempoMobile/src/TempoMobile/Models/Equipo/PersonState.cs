/*
 * Person presence states; each carries a ColorAttribute hex colour, except Both.
 */
using FenveRix.Attributes;

namespace TempoMobile.Models.Equipo
{
    public enum PersonState
    {
        [ColorAttribute("#7f8c8d")]
        Undefined = -1,
        [ColorAttribute("#e74c3c")]
        Absent = 0,
        [ColorAttribute("#27ae60")]
        Present = 1,
        Both = 2
    }
}

/*
 * Holds the names of the main database and of the separate texts database.
 */
namespace TempoMobile.Core
{
    public class TMConstants
    {
        public const string DATABASE_NAME = "TempoMobileDB";
        public const string DATABASE_TEXTS_NAME = "TempoMobileTextsDB";
    }
}

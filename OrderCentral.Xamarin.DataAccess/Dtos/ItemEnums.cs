/*
 * Units for ItemDto. ItemSizeUnit gives the volume or weight unit of Size, with volumes numbered 1
 * to 3 and weights from 10. ItemPackageSizeUnit says whether a package is counted in pieces or by
 * weight, and Unknown = 0 is the default for both.
 */
namespace OrderCentral.Xamarin.DataAccess.Dtos
{
    /// <summary>
    /// Anger vad för typ av enhet vid storlek räknat i liter eller gram.
    /// </summary>
    public enum ItemSizeUnit
    {
        /// <summary>
        /// Not assigned
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Liter
        /// </summary>
        Liter = 1,

        /// <summary>
        /// Centiliter
        /// </summary>
        Centiliter = 2,

        /// <summary>
        /// Milliliter
        /// </summary>
        Mililiter = 3,

        /// <summary>
        /// Gram
        /// </summary>
        Gram = 10,

        /// <summary>
        /// Kilogram
        /// </summary>
        Kilogram = 11,
    }

    /// <summary>
    /// Anger förpackningstypen.
    /// </summary>
    public enum ItemPackageSizeUnit
    {
        /// <summary>
        /// Not assigned
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// When serialised as numbers, Piece travels as 1 and Weight as 2.
        /// </summary>
        Piece = 1,
        Weight = 2
    }
}

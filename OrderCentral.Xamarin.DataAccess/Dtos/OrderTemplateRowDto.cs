/*
 * One row of an order template: an item id and a whole-number quantity, unlike the double
 * quantities on order lines.
 */
#region Usings


#endregion

namespace OrderCentral.Xamarin.DataAccess.Dtos
{
    /// <summary>
    /// Dto för ordermallsrad
    /// </summary>
    public class OrderTemplateRowDto
    {
        #region Properties

        public string ItemId { get; set; }
        public int Quantity { get; set; }
        #endregion
    }
}

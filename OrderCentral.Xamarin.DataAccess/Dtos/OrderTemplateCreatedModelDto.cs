/*
 * Carries the numeric Id and Name of an order template.
 */
#region Usings

#endregion

namespace OrderCentral.Xamarin.DataAccess.Dtos
{
    public class OrderTemplateCreatedModelDto
    {
        #region Properties

        public int Id { get; set; }
        public string Name { get; set; }
        #endregion
    }
}

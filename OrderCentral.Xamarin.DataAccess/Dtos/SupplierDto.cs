/*
 * A supplier with a numeric Id, a string reference id and a name, carried inside ItemDto.
 */
#region Usings

#endregion

namespace OrderCentral.Xamarin.DataAccess.Dtos
{
    /// <summary>
    /// DTO-klass för leverantördata
    /// </summary>
    public class SupplierDto
    {
        #region Properties

        public int Id { get; set; }
        public  string SupplierRefId { get; set; }
        public string Name { get; set; }
        #endregion
    }
}

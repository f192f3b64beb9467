/*
 * One delivery inside a delivery message: its id, freight class and the load carriers it travels
 * on. It is a plain data carrier with no logic.
 */
#region Usings

using System.Collections.Generic;

#endregion

namespace OrderCentral.Xamarin.DataAccess.Dtos
{
    /// <summary>
    /// DTO-klass för leverans som skickas i DeliveryMessageDto-objektet
    /// </summary>
    public class DeliveryDto
    {
        #region Properties

        public string DeliveryId { get; set; }
        public string FreightClass { get; set; }
        public List<LoadCarrierDto> LoadCarriers { get; set; }
        #endregion
    }
}

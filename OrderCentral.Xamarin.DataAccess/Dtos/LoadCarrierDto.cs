/*
 * A load carrier within a delivery, given by its id and type, both as strings.
 */
#region Usings

using System;

#endregion

namespace OrderCentral.Xamarin.DataAccess.Dtos
{
    /// <summary>
    /// DTO-klass för lastbärardata i leveranser
    /// </summary>
    public class LoadCarrierDto
    {
        #region Properties

        public string LoadCarrierId { get; set; }
        public string Type { get; set; }
        #endregion
    }
}

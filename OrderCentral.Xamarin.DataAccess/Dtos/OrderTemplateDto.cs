/*
 * An order template for a store, with its item rows and its creation, update and deletion times in
 * UTC. DeletedOnUtc is nullable, while the other two are plain DateTime values.
 */
#region Usings

using System;
using System.Collections.Generic;

#endregion

namespace OrderCentral.Xamarin.DataAccess.Dtos
{
    public class OrderTemplateDto
    {
        #region Properties

        public int Id { get; set; }
        public string Name { get; set; }
        public string StoreId { get; set; }
        public DateTime CreatedOnUtc { get; set; }
        public DateTime UpdatedOnUtc { get; set; }
        public DateTime? DeletedOnUtc { get; set; }
        public IList<OrderTemplateRowDto> Items { get; set; }
        #endregion
    }
}

/*
 * Confirms one label line, adding a label type and a numeric LabelValue; Id is assigned by SQLite
 * and Item is not stored.
 */
using OrderCentral.Xamarin.Domain.Models.Base;
using SQLite;

namespace OrderCentral.Xamarin.Domain.Models.Label
{
    public class LabelRowConfirmation : BaseRowConfirmation, IBaseEntity<int>
    {
        [Ignore]
        public override Item Item { get; set; }

        public LabelType LabelType { get; set; }
        public double LabelValue { get; set; }

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
    }
}

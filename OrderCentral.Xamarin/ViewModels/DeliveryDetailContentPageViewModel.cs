/*
 * Backs a detail card for one delivery message, filling its bindable text and colour properties
 * from a DeliveryMessageListItem. The item arrives either through a direct SetItem call or through
 * the "DeliveryRowSelected" message, which is subscribed on construction and on page appearing and
 * unsubscribed on disappearing. Assigning Deliveries rebuilds the combined delivery number,
 * freight class and load carrier texts before its change is raised. Closing sends two
 * parameterless messages so other listeners can react.
 */
using System.Collections.Generic;
using System.Windows.Input;
using OrderCentral.Xamarin.DataAccess.Abstractions;
using OrderCentral.Xamarin.Domain.Models.DeliveryMessage;
using OrderCentral.Xamarin.Resources;
using OrderCentral.Xamarin.ViewModels.Base;
using Xamarin.Forms;

namespace OrderCentral.Xamarin.ViewModels {
    /// <summary>
    /// Each property setter raises PropertyChanged on every assignment, even when the value is
    /// unchanged.
    /// </summary>
    class DeliveryDetailContentPageViewModel : ViewModelBase {

        IList<Delivery> _deliveries;
        IDeliveryMessageRepository _repository;
        public ICommand CloseDetailCommand { get; private set; }

        string _deliveryNumbers;
        public string DeliveryNumbers {
            get { return _deliveryNumbers; }
            set { _deliveryNumbers = value; RaisePropertyChanged(() => DeliveryNumbers); }
        }

        string _freightClasses;
        public string FreightClasses {
            get { return _freightClasses; }
            set { _freightClasses = value; RaisePropertyChanged(() => FreightClasses); }
        }

        string _loadCarriers;
        public string LoadCarriers {
            get { return _loadCarriers; }
            set { _loadCarriers = value; RaisePropertyChanged(() => LoadCarriers); }
        }

        string _deliveryDate = "";
        public string DeliveryDate {
            get { return _deliveryDate; }
            set { _deliveryDate = value; RaisePropertyChanged(() => DeliveryDate); }
        }

        string _deliveryWindowStart = "";
        public string DeliveryWindowStart {
            get { return _deliveryWindowStart; }
            set { _deliveryWindowStart = value; RaisePropertyChanged(() => DeliveryWindowStart); }
        }

        string _deliveryWindowEnd = "";
        public string DeliveryWindowEnd {
            get { return _deliveryWindowEnd; }
            set { _deliveryWindowEnd = value; RaisePropertyChanged(() => DeliveryWindowEnd); }
        }

        string _transportId = "";
        public string TransportId {
            get { return _transportId; }
            set { _transportId = value; RaisePropertyChanged(() => TransportId); }
        }

        string _statusText = "";
        public string StatusText {
            get { return _statusText; }
            set { _statusText = value; RaisePropertyChanged(() => StatusText); }
        }

        string _estimatedTimeOfArrival = "";
        public string EstimatedTimeOfArrival {
            get { return _estimatedTimeOfArrival; }
            set { _estimatedTimeOfArrival = value; RaisePropertyChanged(() => EstimatedTimeOfArrival); }
        }

        /// <summary>
        /// Stays green until SetItem copies the item's colour.
        /// </summary>
        Color _estimatedTimeOfArrivalColorText = Color.Green;
        public Color EstimatedTimeOfArrivalColorText {
            get { return _estimatedTimeOfArrivalColorText; }
            set { _estimatedTimeOfArrivalColorText = value; RaisePropertyChanged(() => EstimatedTimeOfArrivalColorText); }
        }

        public IList<Delivery> Deliveries {
            get { return _deliveries; }
            // The three summary texts are recomputed before Deliveries itself is announced, so
            // bindings see them already updated.
            set { _deliveries = value; SetFreightClassesAndLoadCarriersText(value); RaisePropertyChanged(() => Deliveries); }
        }

        /// <summary>
        /// Builds three summaries across all deliveries in list order, deduplicating and keeping
        /// each value where it first appears. An empty list leaves DeliveryNumbers as "" and the
        /// other two as just their localized label followed by a space.
        /// </summary>
        private void SetFreightClassesAndLoadCarriersText(IList<Delivery> deliveries) {
            var freightClassBuilder = Localization.FreightClass + " ";
            var carrierTypeBuilder = Localization.LoadCarriers + " ";
            var freightClasses = new List<string>();
            var deliveryNumbers = new List<string>();
            // Counts load carriers per type, summed across every delivery, not per delivery.
            var carrierTypes = new Dictionary<string, int> ();  //loadcarriertype, count

            foreach (var delivery in deliveries) {
                // Delivery ids are not checked for null or empty, so such ids are kept like any
                // other value.
                if (!deliveryNumbers.Contains(delivery.DeliveryId)) {
                    deliveryNumbers.Add(delivery.DeliveryId);
                }
                // Empty or null freight classes are skipped.
                if (!string.IsNullOrEmpty(delivery.FreightClass) && !freightClasses.Contains(delivery.FreightClass)) {
                    freightClasses.Add(delivery.FreightClass);
                }
                foreach (var loadCarrier in delivery.LoadCarriers) {
                    // Carriers with an empty or null type are left out of the counts.
                    if (!string.IsNullOrEmpty(loadCarrier.CarrierType)) {
                        if (carrierTypes.ContainsKey(loadCarrier.CarrierType)) {
                            carrierTypes[loadCarrier.CarrierType]++;
                        } else {
                            carrierTypes[loadCarrier.CarrierType] = 1;
                        }

                    }
                }
            }
            // Joins the classes with ", " and adds no separator after the last one, so classes A
            // and B give the label, a space, then "A, B".
            for (int i = 0; i < freightClasses.Count; i++) {
                if (i != freightClasses.Count - 1) {
                    freightClassBuilder += freightClasses[i] + ", ";
                } else {
                    freightClassBuilder += freightClasses[i];
                }
            }
            var carrierTypeIndex = 0;
            // Each type is written as its key, " x", then its count. For example, deliveries with
            // carriers EUR, EUR and BOX produce the entries "EUR x2" and "BOX x1" after the label.
            foreach (KeyValuePair<string, int> carrierType in carrierTypes) {
                if (carrierTypeIndex != carrierTypes.Count - 1) {
                    carrierTypeBuilder += carrierType.Key + " x" + carrierType.Value + ", ";
                } else {
                    carrierTypeBuilder += carrierType.Key + " x" + carrierType.Value;
                }
                carrierTypeIndex++;
            }

            var deliveryNumbersBuilder = "";
            for (int i = 0; i < deliveryNumbers.Count; i++) {
                if (i != deliveryNumbers.Count - 1) {
                    // Delivery numbers go one per line, using the platform's newline.
                    deliveryNumbersBuilder += deliveryNumbers[i] + System.Environment.NewLine;
                } else {
                    deliveryNumbersBuilder += deliveryNumbers[i];
                }
            }
            DeliveryNumbers = deliveryNumbersBuilder;
            FreightClasses = freightClassBuilder;
            LoadCarriers = carrierTypeBuilder;
        }

        public DeliveryDetailContentPageViewModel(IDeliveryMessageRepository deliveryMessageRepository) {
            _repository = deliveryMessageRepository;
            CloseDetailCommand = new Command(CloseDetailWindow);
            // Subscribing in the constructor lets the card receive a selection before its page
            // first appears.
            SubscribeForMessages();
        }

        private void SubscribeForMessages() {
            // Removing any existing subscription first means repeated calls never register the
            // handler twice for this instance.
            MessagingCenter.Unsubscribe<object, DeliveryMessageListItem>(this, "DeliveryRowSelected");
            MessagingCenter.Subscribe<object, DeliveryMessageListItem>(this, "DeliveryRowSelected", (sender, arg) => {
                // A null payload is ignored, so the card keeps showing the previous item.
                if (arg == null) {
                    return;
                }

                SetItem(arg);
            });
        }

        /// <summary>
        /// Setting Deliveries here also rebuilds DeliveryNumbers, FreightClasses and LoadCarriers.
        /// </summary>
        public void SetItem(DeliveryMessageListItem item) {
            TransportId = item.TransportId;
            Deliveries = item.Deliveries;
            DeliveryWindowStart = item.DeliveryWindowStart;
            DeliveryWindowEnd = item.DeliveryWindowEnd;
            DeliveryDate = item.DeliveryDate;
            StatusText = item.StatusText;
            EstimatedTimeOfArrival = item.EstimatedTimeOfArrival;
            EstimatedTimeOfArrivalColorText = item.EstimatedTimeOfArrivalColorText;
        }

        private void CloseDetailWindow() {
            // Both messages carry this view model as the sender and no payload.
            MessagingCenter.Send<object>(this, "ItemDetailCardWasClosed");
            MessagingCenter.Send<object>(this, "HideProductDetailDialog");
        }

        public override void OnPageAppearing() {
            base.OnPageAppearing();
            // This subscribes again after OnPageDisappearing removed it. The unsubscribe inside
            // SubscribeForMessages keeps it from doubling the one made in the constructor.
            SubscribeForMessages();
        }

        public override void OnPageDisappearing() {
            base.OnPageDisappearing();
            // After this the card ignores row selections until the page appears again.
            MessagingCenter.Unsubscribe<object, DeliveryMessageListItem>(this, "DeliveryRowSelected");
        }
    }
}

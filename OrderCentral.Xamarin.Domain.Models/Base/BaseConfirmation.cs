/*
 * Supplies shared confirmation fields and converts text status codes into ConfirmationStatus.
 */
using System;

namespace OrderCentral.Xamarin.Domain.Models.Base
{
    public enum ConfirmationStatus
    {
        Success = 0,
        Information = 1,
        Warning = 2,
        Error = 3,
        /// <summary>
        /// The names the label service uses.
        /// </summary>
        Ok = Success,
        Fatal = Error,
    }

    public abstract class BaseConfirmation
    {
        /// <summary>
        /// Kept separate from Status, so the two can disagree.
        /// </summary>
        public bool Error { get; set; }
        public string Message { get; set; }
        public DateTime DeliveryDate { get; set; }
        public ConfirmationStatus Status { get; set; }
    }

    public static class ConfirmationStatusHelpers
    {
        /// <summary>
        /// Lower-cases the input, then accepts full names or first letters, so "W" gives Warning.
        /// Any other text, such as "pending", gives Success, and null throws.
        /// </summary>
        public static ConfirmationStatus ConvertFrom(this string confirmationStatus)
        {
            switch (confirmationStatus.ToLower())
            {
                case "success":
                case "s":
                    return ConfirmationStatus.Success;
                case "information":
                case "i":
                    return ConfirmationStatus.Information;
                case "warning":
                case "w":
                    return ConfirmationStatus.Warning;
                case "error":
                case "e":
                    return ConfirmationStatus.Error;
            }
            return ConfirmationStatus.Success;
        }
    }
}

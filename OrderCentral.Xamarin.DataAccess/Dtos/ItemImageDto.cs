/*
 * Image data for one item exchanged with the server. The image is held as a Base64 string,
 * together with a deletion flag, id, name, size as text and update time.
 */
#region Usings

using System;

#endregion

namespace OrderCentral.Xamarin.DataAccess.Dtos
{
    /// <summary>
    /// Objekt för att hantera bilddata för en vara i kommunikationen mellan server och klient
    /// </summary>
    public class ItemImageDto
    {
        #region Properties

        public string Base64Data { get; set; }
        public bool Deleted { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public string Size { get; set; }
        public DateTime Updated { get; set; }
        #endregion
    }
}

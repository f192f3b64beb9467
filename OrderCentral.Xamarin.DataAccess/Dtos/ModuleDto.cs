/*
 * A module known to the server, given by its Id and an Active flag.
 */
#region Usings

#endregion

namespace OrderCentral.Xamarin.DataAccess.Dtos
{
    /// <summary>
    /// Modul i kommunikationen mellan server och klient
    /// </summary>
    public class ModuleDto
    {
        public bool Active { get; set; }
        public string Id { get; set; }
    }
}

/*
 * Holds each game's hourly cost, keyed by unic name. The constructor asks the API for the list.
 * When one comes back, it rebuilds the map and writes it to a file as JSON encrypted with the key
 * field. It then always reloads the map from that file, so the last saved list is used when the
 * API returns null.
 */
using ApiSeldaBex.Entities.Responses;
using LauncherCoreLibrary.Attributes;
using LauncherCoreLibrary.Services;
using LauncherCoreLibrary.Services.Tarification;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SeldaBex.Modules.GameTariffication.Services
{
    public class TarifsService : ITarifsService
    {
        private readonly IEncriptionService _encriptionService;
        private Dictionary<string, decimal> _tarrifs = new();

        private string _filename = "SeldaBex.Modules.GameTariffication.dat";
        private string _encyptKey = "<ENCRYPTION_KEY>";

        [InjectionConstructor]
        public TarifsService(IApiService apiService,
            IEncriptionService encriptionService)
        {
            _encriptionService = encriptionService;

            var tarifs = apiService.GetTarifs();
            if(tarifs != null)
                SaveTarrifs(tarifs);

            LoadTarrifs();
        }

        public decimal GetTariff(string gameUnicName)
        {
            // Throws KeyNotFoundException for a game with no tariff; the payment loop catches it
            // and skips that session.
            return _tarrifs[gameUnicName];
        }

        private void SaveTarrifs(List<TarifInfo> tarifs)
        {
            _tarrifs.Clear();

            foreach (var tarif in tarifs)
            {
                // Add throws ArgumentException if the list names the same game twice.
                _tarrifs.Add(tarif.GameUnic, (decimal)tarif.CostPerHour);
            }
            
            string jsoned = JsonConvert.SerializeObject(_tarrifs);
            string encrypted = _encriptionService.Encrypt(jsoned, _encyptKey);

            System.IO.File.WriteAllText(_filename, encrypted);
        }
        private void LoadTarrifs()
        {
            if (!System.IO.File.Exists(_filename))
            {
                // With no file and no API list, the map stays empty.
                _tarrifs = new Dictionary<string, decimal>();
                return;
            }

            string encrypted = System.IO.File.ReadAllText(_filename);
            string jsoned = _encriptionService.Decrypt(encrypted, _encyptKey);

            _tarrifs = JsonConvert.DeserializeObject<Dictionary<string, decimal>>(jsoned);
        }
    }
}

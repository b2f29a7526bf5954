/*
 * A list of tariffs, each pairing a GameUnic string with an integer CostPerHour.
 */
using System.Collections.Generic;

namespace ApiSeldaBex.Entities.Responses
{
    public class TarifsResponse
    {
        public List<TarifInfo> Tarifs { get; set; }
    }

    public class TarifInfo
    {
        public string GameUnic { get; set; }
        public int CostPerHour { get; set; }
    }
}

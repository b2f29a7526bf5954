/*
 * Wraps a list of GameInfo entries in one response object.
 */
using System.Collections.Generic;

namespace ApiSeldaBex.Entities.Responses
{
    public class GamesResponse
    {
        public List<GameInfo> Games { get; set; }
    }
}

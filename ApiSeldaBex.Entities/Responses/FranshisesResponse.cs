/*
 * Wraps a list of FranchiseInfo entries in one response object.
 */
using System.Collections.Generic;

namespace ApiSeldaBex.Entities.Responses
{
    public class FranshisesResponse
    {
        public List<FranchiseInfo> Franchises { get; set; }
    }
}

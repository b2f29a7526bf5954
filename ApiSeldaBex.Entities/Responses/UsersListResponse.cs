/*
 * A list of UserData records holding a user's phone, rating, manager, franchise ids, the last code
 * and its date.
 */
using System;
using System.Collections.Generic;

namespace ApiSeldaBex.Entities.Responses
{
    public class UsersListResponse
    {
        public List<UserData> Users { get; set; }
    }

    public class UserData
    {
        public int Id { get; set; }
        public string Comment { get; set; }
        public string Phone { get; set; }
        /// <summary>
        /// Nullable, so a user may have no tarification group; ManagerId below is nullable in the
        /// same way.
        /// </summary>
        public int? TarificationGroupId { get; set; }
        public double Rating { get; set; }
        public int? ManagerId { get; set; }
        public string ManagerName { get; set; }
        public string Name { get; set; }
        public string AmoCRMLink { get; set; }
        /// <summary>
        /// A list of ids rather than FranchiseInfo objects; the entries match FranchiseInfo.Id
        /// values.
        /// </summary>
        public List<int> FranchisesIds { get; set; }
        public DateTime LastCodeDate { get; set; }
        public string LastCode { get; set; }
    }
}

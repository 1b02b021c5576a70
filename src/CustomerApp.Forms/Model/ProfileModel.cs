/*
 * Pairs a full name with a list of favorite items, each a lookup code, a description and a flag.
 */
using System.Collections.Generic;

namespace CustomerApp.Model
{
    /// <summary>
    /// Internal to this assembly, unlike the public ItemFavorite.
    /// </summary>
    class ProfileModel
    {
        public string FullName { get; set; }
        public List<ItemFavorite> ListFavorite { get; set; }
    }

    public class ItemFavorite
    {
        public string LOOKUP_CODE { get; set; }
        public string DESCRIPTION { get; set; }
        public bool FLAG { get; set; }
    }
}

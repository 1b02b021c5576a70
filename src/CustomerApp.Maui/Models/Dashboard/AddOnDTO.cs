/*
 * Carries one add-on's name, plus an optional purchase price and date.
 */
using System;

namespace CustomerApp.Models.Dashboard
{
    public class AddOn
    {
        public string Name { get; set; }
        public double? PurchasePrice { get; set; }
        public DateTime? PurchaseDate { get; set; }
    }
}

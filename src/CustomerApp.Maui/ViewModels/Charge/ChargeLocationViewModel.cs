/*
 * Builds a display model for one charging location from a ChargeLocation, copying its text fields
 * with null turned into empty strings and taking the first image's URL. It tallies connectors
 * across all chargers into two groups, one for CHAdeMO and one for the Type 2 combo standard, and
 * lists only groups that have at least one connector. A command opens a charging guide page in the
 * in-app browser through a navigation service resolved at call time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Enums.Charge;
using CustomerApp.Extensions;
using CustomerApp.Models;
using CustomerApp.Models.Charge;
using CustomerApp.Services.NavigationService;

namespace CustomerApp.ViewModels.Charge;

public partial class ChargeLocationViewModel : ObservableObject
{
    public ChargeLocationViewModel(ChargeLocation location)
    {
        ChargerList = new List<ChargerList>();
        Name = location.Name ?? string.Empty;
        Address = location.Address ?? string.Empty;
        Postcode = location.Postcode ?? string.Empty;
        Image = location.Images.FirstOrDefault()?.Url ?? string.Empty;
        ContactNumber = location.ContactNumber ?? string.Empty;
        ContactEmail = location.ContactEmail ?? string.Empty;
        ChargeLocation = location;
        ShouldShowHoursSection = OpeningHours != null;
        
        var chademos = new ChargerList()
        {
            Connector = ConnectorType.Chademo.GetDescription()
        }; 
        
        var comboOpenChargers = new ChargerList()
        {
            Connector = ConnectorType.IEC_62196_T2_Combo.GetDescription()
        };
        
        // Each group's Count sums matching connectors over every charger. MaxElectricPower comes
        // from the first matching connector found and is left alone once it is non-zero.
        foreach (var charger in location.Chargers)
        {
            var connectors = charger.Connectors;

            if (connectors != null)
            {
                chademos.Count += connectors.Where(c => c.Standard == ConnectorType.Chademo).Count();

                if (chademos.MaxElectricPower == 0)
                    chademos.MaxElectricPower = connectors.FirstOrDefault(c => c.Standard == ConnectorType.Chademo)?.MaxElectricPower / 1000 ?? 0;
                
                comboOpenChargers.Count += connectors.Where(c => c.Standard == ConnectorType.IEC_62196_T2_Combo).Count();

                if (comboOpenChargers.MaxElectricPower == 0)
                    comboOpenChargers.MaxElectricPower = connectors.FirstOrDefault(c => c.Standard == ConnectorType.IEC_62196_T2_Combo)?.MaxElectricPower / 1000 ?? 0;
            }
        }

        // A group with no connectors is left out, so ChargerList can end up empty.
        if (chademos.Count > 0)
            ChargerList.Add(chademos);
        
        if (comboOpenChargers.Count > 0)
            ChargerList.Add(comboOpenChargers);
    }

    public string Name { get; }
    public string Address { get; }
    public string Postcode { get; }
    public string Image { get; }
    public List<ChargerList> ChargerList { get; }
    public string ContactNumber { get; }
    public string ContactEmail { get; }
    public ChargeLocation ChargeLocation { get; }
    public OpeningHour? OpeningHours { get; set; }
    public bool ShouldShowHoursSection { get; set; }
    
    [RelayCommand]
    private async Task OpenChargingGuide()
    {
        await Resolver.Resolve<INavigationService>().OpenInternalBrowser("https://www.motorretailer.example");
    }
}

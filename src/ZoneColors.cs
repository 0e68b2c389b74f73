/*
 * Gives a fixed color for each zone type, writing 0-255 channel values divided by 255 to get
 * Unity's 0-1 range. TypeColor maps a ZoneType to its color. Bank, Power, Airport and Port share
 * the same dark gray.
 */
using UnityEngine;

public static class ZoneColors {

    public static Color Residential = new Color(124 / 255f, 191 / 255f, 77 / 255f);
    public static Color Business = new Color(40 / 255f, 131 / 255f, 191 / 255f);
    public static Color Service = new Color(191 / 255f, 175 / 255f, 0 / 255f);
    public static Color Bank = new Color(64 / 255f, 64 / 255f, 64 / 255f);
    public static Color Power = new Color(64 / 255f, 64 / 255f, 64 / 255f);
    public static Color Airport = new Color(64 / 255f, 64 / 255f, 64 / 255f);
    public static Color Port = new Color(64 / 255f, 64 / 255f, 64 / 255f);

    /// <summary>
    /// Returns the current value of the static field, so reassigning a field changes what this
    /// returns.
    /// </summary>
    public static Color TypeColor(ZoneType z)
    {
        switch (z)
        {
            case ZoneType.Residential:
                return Residential;
            case ZoneType.Business:
                return Business;
            case ZoneType.Service:
                return Service;
            case ZoneType.Bank:
                return Bank;
            case ZoneType.Power:
                return Power;
            case ZoneType.Airport:
                return Airport;
            case ZoneType.Port:
                return Port;
        }
        // Any ZoneType without a case here gets black.
        return Color.black;
    }
}

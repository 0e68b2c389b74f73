/*
 * Returns a Chinese label for Business, Residential and Service zones. Every other type falls back
 * to its enum name.
 */
using UnityEngine;

public static class ZoneTypeDesc {
    public static string get(ZoneType type)
    {
        switch (type)
        {
            case ZoneType.Business:
                return "商业";
            case ZoneType.Residential:
                return "居住";
            case ZoneType.Service:
                return "服务";
            default:
                return type.ToString();
        }
    }
}

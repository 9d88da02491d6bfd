/*
 * Parses a six- or eight-digit hex color, with an optional leading '#' and surrounding spaces,
 * into a Unity Color; anything else gives white.
 */
using System.Globalization;
using UnityEngine;

/// <summary>
/// 颜色工具
/// </summary>
public static class ColorTool
{
    /// <summary>
    /// "#RRGGBB" / "RRGGBB" / "#RRGGBBAA" 转颜色，格式不对时为白色
    /// </summary>
    public static Color HexToColor(string _hex)
    {
        string hex = _hex == null ? string.Empty : _hex.Trim().TrimStart('#');
        uint value;
        if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
        {
            return Color.white;
        }
        if (hex.Length == 6)
        {
            // Six digits carry no alpha, so the value shifts left a byte and gets full alpha:
            // FF8000 becomes FF8000FF, read as 1, about 0.5, 0, 1.
            value = (value << 8) | 0xFF;
        }
        return new Color(((value >> 24) & 0xFF) / 255f, ((value >> 16) & 0xFF) / 255f, ((value >> 8) & 0xFF) / 255f, (value & 0xFF) / 255f);
    }
}

/*
 * Asset holding the scheme's main color, created through the ColorScheme/Settings editor menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ColorScheme", menuName = "ColorScheme/Settings", order = 1)]
public class ColorSchemeSettings : ScriptableObject
{
    [SerializeField] private Color mainColor;
    
    public Color MainColor => mainColor;
}

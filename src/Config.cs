/*
 * Asset holding a raw byte array, creatable from the Assets menu.
 */
using UnityEngine;

[CreateAssetMenu]
public class Config : ScriptableObject
{
    public byte[] GameData;
}

using UnityEngine;

//-----------------------------------------------------------------------------
/**
 * Main class of the Prefabs/Game_Logic/_Main prefab that Init instantiates
 * in each level
 *
 *
 * @class Main
 * @extends MonoBehaviour
 * @file Main.cs
 */
//-----------------------------------------------------------------------------
public class Main : MonoBehaviour
{
    public enum WEB
    {
        NONE = 0,
        CYTERA_GAMES,
        CYTERA_TERMS,
        CYTERA_PRIVACY,
        CYTERA_CUSTOMER_SUPPORT,
        CYTERA_VISIT_US,
    }
}

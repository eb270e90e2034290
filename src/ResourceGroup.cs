/*
 * Names a set of resource locations; the loaded flag is runtime state and is left out of
 * serialization.
 */
using System;
 
[Serializable]
public class ResourceGroup
{
    public string name;
    public string[] resourceLocations = new string[0];
    [NonSerialized]
    public bool hasBeenLoaded = false;
}

/*
 * Stores an entity type's properties as three parallel lists of names, normal values and expert
 * values. The constructor gives each property the same normal and expert value. copyFromInherited
 * adds only names not yet present, so values set first take precedence over inherited ones.
 */
using UnityEngine;
using System.Collections.Generic;

public class CustomEntity
{
    public byte basedOnEntityTypeId;
    public byte inheritedFromId;

    public List<string> PropertyNames;

    public List<string> PropertyNormal;
    public List<string> PropertyExpert;

    public CustomEntity(Dictionary<string, string> props, byte inheritedTypeId)
    {
        inheritedFromId = inheritedTypeId;
        PropertyNames = new List<string>();
        PropertyNormal = new List<string>();
        PropertyExpert = new List<string>();
        foreach (var p in props)
        {
            SetInheritedProperty(p.Key, p.Value, p.Value);
        }
    }

    public void copyFromInherited(CustomEntity other)
    {
        for (int x = 0; x < other.PropertyNames.Count; x++)
        {
            SetInheritedProperty(other.PropertyNames[x], other.PropertyNormal[x], other.PropertyExpert[x]);
        }
    }

    void SetInheritedProperty(string name, string normal, string expert)
    {
        if (PropertyNames.IndexOf(name) > -1)
        {
            //could just continue... but this keeps the string list and the value list in synch.
            return;
        }
        PropertyNames.Add(name);
        PropertyNormal.Add(normal);
        PropertyExpert.Add(expert);
    }

    public void setBasedOnEntityTypeId(byte typeId)
    {
        basedOnEntityTypeId = typeId;
    }
}

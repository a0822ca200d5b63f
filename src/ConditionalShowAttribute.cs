/*
 * Attaches up to two member names and the int or bool values each must hold to a field, property,
 * class or struct. Each value list is index-aligned with ConditionalSources. A list that a
 * constructor doesn't set stays null, so a reader must null-check both lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property |
                AttributeTargets.Class | AttributeTargets.Struct, Inherited = true)]
public class ConditionalShowAttribute : PropertyAttribute
{
    public List<string> ConditionalSources { get; private set; }
    public List<int> NeededIntValues { get; private set; }
    public List<bool> NeededBoolValues { get; private set; }

    public ConditionalShowAttribute(string field1, string field2, int neededValue1, int neededValue2)
    {
        ConditionalSources  = new List<string>() {field1, field2};
        NeededIntValues = new List<int>() {neededValue1, neededValue2};
    }

    public ConditionalShowAttribute(string field, int neededValue)
    {
        ConditionalSources = new List<string>(){field};
        NeededIntValues = new List<int>() { neededValue };
    }

    public ConditionalShowAttribute(string field, bool neededValue)
    {
        ConditionalSources = new List<string> { field };
        NeededBoolValues = new List<bool> { neededValue };
    }

    public ConditionalShowAttribute(string field1, string field2, bool neededValue1, bool neededValue2)
    {
        ConditionalSources = new List<string>() { field1, field2 };
        NeededBoolValues = new List<bool>() { neededValue1, neededValue2 };
    }

    public ConditionalShowAttribute(string field1, string field2, int neededValue1, bool neededValue2)
    {
        ConditionalSources = new List<string>() { field1, field2 };
        NeededIntValues = new List<int>() { neededValue1 };
        // Index 0 is a placeholder, so the bool for the second source sits at index 1; the int
        // list holds only index 0.
        NeededBoolValues = new List<bool>() { false, neededValue2 };
    }

    public ConditionalShowAttribute(string field1, string field2, bool neededValue1, int neededValue2)
    {
        ConditionalSources = new List<string>() { field1, field2 };
        NeededBoolValues = new List<bool>() { neededValue1 };
        // The leading 0 is a placeholder that keeps the int for the second source at index 1.
        NeededIntValues = new List<int>() { 0, neededValue2 };
    }
}

/*
 * Carries a label string through HeaderAttribute's constructor and can be placed on fields and
 * enums.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Enum)]
public class EnumLabelAttribute : HeaderAttribute
{
    public EnumLabelAttribute(string header) : base(header)
    {
    }
}

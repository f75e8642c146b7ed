/*
 * Marks a field for the level editor with an optional tag; a field can carry it only once.
 */
using System;

[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
public class LvEditorAttribute : Attribute
{
    public string tag;

    public LvEditorAttribute()
    {
    }

    public LvEditorAttribute(string tag)
    {
        this.tag = tag;
    }
}

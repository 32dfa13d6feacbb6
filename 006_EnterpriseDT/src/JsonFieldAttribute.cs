/*
 * Attribute that holds one read-only name string, given at construction and exposed through Name.
 */
using System;

public class JsonFieldAttribute : Attribute
{
    private string name;

    public JsonFieldAttribute(string name)
    {
        this.name = name;
    }

    public string Name
    {
        get
        {
            return this.name;
        }
    }
}

/*
 * Lists the types for save format version 0; its nested Player type is empty.
 */
using System;

public class SaveVersion0
{
    static Type[] objectTypes = new Type[]
    {
        typeof(Player)
    };

    public static Type[] getObjectTypes()
    {
        return objectTypes;
    }

    public class Player
    {
    }
}

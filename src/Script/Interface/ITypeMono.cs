/*
 * Exposes a target System.Type plus untyped object getting and setting of data.
 */
using System;
public interface ITypeMono
{
    System.Type TargetType
    {
        get;
    }

    void SetData(object obj);

    object GetData();
}

using System;

namespace UseFullFunctions.Engines.BinaryMapper
{
    /// <summary>
    /// Describes how a value is saved, stored as one byte
    /// </summary>
    [Flags]
    public enum ValueTypeDescription : byte
    {
        EmptyObject = 0,
        Null = 1,
        MultipleObjectUse = 2,
        LoadSaveAble = 4,
        String = 8,
        Structure = 16,
        SerializeAble = 32,
        Enumerable = 64,
        MultipleContent = 128
    }
}

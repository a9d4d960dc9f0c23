// Stand-in for UnitySerializer's attributes: which classes and fields LevelSerializer saves.
using System;

// Every field of the class is saved, public or not (less [DoNotSerialize] and [NonSerialized] ones).
[AttributeUsage(AttributeTargets.Class)]
public class SerializeAll : Attribute { }

// A field or property that is never saved.
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class DoNotSerialize : Attribute { }

// A non-public field that is saved all the same.
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class SerializeThis : Attribute { }

using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine's state is static, as Unity's is.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the example as the player does, runs its commands and keeps what it printed.
/// </summary>
static class Play
{
    public static string Run(params string[] commands)
    {
        var output = new StringWriter();
        Console.SetOut(output);
        Program.Boot();
        foreach (var command in commands)
        {
            Program.Run(command);
        }
        return output.ToString();
    }

    public static GameObject Find(string name)
    {
        return GameObject.Find(name);
    }

    public static int Count(string name)
    {
        return Engine.Objects.Count(o => o.name == name);
    }

    public static T Field<T>(object target, string field)
    {
        return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
    }
}

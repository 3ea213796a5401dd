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
        Console.SetOut(new StringWriter());
        Program.Boot();
        return Then(commands);
    }

    // Goes on from where the game stands.
    public static string Then(params string[] commands)
    {
        var output = new StringWriter();
        Console.SetOut(output);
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

    public static FieldInfo Field(object target, string field)
    {
        return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
    }
}

/*
 * Attaches to one property a command line flag, a name, a description and usage examples, all
 * fixed at construction and read-only afterwards.
 */
using System;

namespace QuavoZa.Startup.Bumblebee.CommandLineStuff
{
  [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
  public class CommandLineAttribute : Attribute
  {
    /// <summary>
    /// Examples is params, so callers may pass an array or nothing, which gives an empty array.
    /// </summary>
    public CommandLineAttribute(string flag, string name, string description, params string[] examples)
    {
      Flag = flag;
      Name = name;
      Description = description;
      Examples = examples;

    }

    #region Properties

    public string Description { get; private set; }

    public string Flag { get; private set; }

    public string Name { get; private set; }

    public string[] Examples { get; private set; }

    #endregion
  }
}

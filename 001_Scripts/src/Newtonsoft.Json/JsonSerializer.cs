/*
 * Declares option enums for JSON serialization settings, covering formatting, default, null,
 * reference and type-name handling, plus an interface that reports line and position information.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization.Formatters;
using System.Xml;

namespace Newtonsoft.Json
{
	public enum Formatting
	{
		None,
		Indented
	}

	/// <summary>
	/// The implicit values are 0 to 3, so IgnoreAndPopulate equals Ignore combined with Populate.
	/// </summary>
	[Flags]
	public enum DefaultValueHandling
	{
		Include,
		Ignore,
		Populate,
		IgnoreAndPopulate
	}

	[Flags]
	public enum PreserveReferencesHandling
	{
		None = 0,
		Objects = 1,
		Arrays = 2,
		All = 3
	}

	public enum ReferenceLoopHandling
	{
		Error,
		Ignore,
		Serialize
	}

	public enum MissingMemberHandling
	{
		Ignore,
		Error
	}

	public enum NullValueHandling
	{
		Include,
		Ignore
	}

	/// <summary>
	/// All is 3, which is Objects combined with Arrays; Auto is the separate bit 4 and is not part
	/// of All.
	/// </summary>
	[Flags]
	public enum TypeNameHandling
	{
		None = 0,
		Objects = 1,
		Arrays = 2,
		Auto = 4,
		All = 3
	}

	public enum ConstructorHandling
	{
		Default,
		AllowNonPublicDefaultConstructor
	}

	public enum MemberSerialization
	{
		OptOut,
		OptIn
	}

	public enum ObjectCreationHandling
	{
		Auto,
		Reuse,
		Replace
	}

	public enum Required
	{
		Default,
		AllowNull,
		Always
	}

	public interface IJsonLineInfo
	{
		int LineNumber { get; }

		int LinePosition { get; }

		bool HasLineInfo();
	}
}

/*
 * Gives the folder of an assembly's file with its trailing backslash; a null assembly, an empty
 * location, a path without a backslash or any exception yields an empty string.
 */
using System;
using System.Reflection;

namespace GarvaLor
{
	public static class AssemblyExtensions
	{
		public static String LocationWithoutName(this Assembly assembly)
		{
			try
			{
				if (assembly == null)
				{
					return String.Empty;
				}
				String location = assembly.Location;
				if (String.IsNullOrEmpty(location))
				{
					return String.Empty;
				}
                return location.Remove(location.LastIndexOf('\\') + 1);
			}
			catch (Exception)
			{
				return String.Empty;
			}
		}
	}
}

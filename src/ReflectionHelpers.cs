using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

public static class ReflectionHelpers
{
	public static Type[] GetAllDerivedTypes( this AppDomain aAppDomain, Type aType )
	{
		var result = new List<Type>();
		var assemblies = aAppDomain.GetAssemblies();
		foreach( var assembly in assemblies )
		{
			// GetTypes throws ReflectionTypeLoadException when a type cannot be loaded; the types
			// that did load are in its Types, with null for the others. IsSubclassOf excludes
			// aType itself and interface implementations.
			Type[] types;
			try
			{
				types = assembly.GetTypes();
			}
			catch( ReflectionTypeLoadException e )
			{
				types = e.Types;
			}
			foreach( var type in types )
			{
				if( type != null && type.IsSubclassOf( aType ) )
					result.Add( type );
			}
		}
		return result.ToArray();
	}
}

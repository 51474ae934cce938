using System;
using System.Collections.Generic;
using System.Linq;

public static class ReflectionHelpers
{
	public static Type[] GetAllDerivedTypes( this AppDomain aAppDomain, Type aType )
	{
		var result = new List<Type>();
		var assemblies = aAppDomain.GetAssemblies();
		foreach( var assembly in assemblies )
		{
			// GetTypes can throw ReflectionTypeLoadException. IsSubclassOf excludes aType itself
			// and interface implementations.
			var types = assembly.GetTypes();
			foreach( var type in types )
			{
				if( type.IsSubclassOf( aType ) )
					result.Add( type );
			}
		}
		return result.ToArray();
	}
}

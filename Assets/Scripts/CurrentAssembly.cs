/*
 * Finds the loaded assemblies whose simple names appear in the fixed name list and caches them the
 * first time assemblies is read.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;

public static class CurrentAssembly
{
    private static Assembly[] m_Assemblies = null;
    private static string[] currentNames = {
        "Assembly-CSharp-firstpass",
        "Assembly-CSharp",
        "Assembly-UnityScript-firstpass",
        "Assembly-UnityScript"
    };
    private static void InitAssemblies()
    {
        List<Assembly> list = new List<Assembly>();

        // Get current domain.
        var domain = AppDomain.CurrentDomain;
        // Get all assemblies and keep those whose name is listed.
        var assemblies = domain.GetAssemblies();
        foreach (var assembly in assemblies)
        {
            // Names must match exactly; any other assembly is skipped.
            if (Array.IndexOf(currentNames, assembly.GetName().Name) >= 0)
            {
                list.Add(assembly);
            }
        }

        // The array is cached, so assemblies loaded after the first read are not included.
        m_Assemblies = list.ToArray();
    }
    public static Assembly[] assemblies
    {
        get
        {
            if (m_Assemblies == null)
            {
                InitAssemblies();
            }
            return m_Assemblies;
        }
    }
}

/*
 * Turns a command name into an ICmd: "environment" is built directly, and any other name is looked
 * up by reflection as a class in Wi.Cmd, with Invalid as the fallback.
 */
using System;
using System.Linq;
using System.Reflection;
namespace Wi.Cmd
{
    public class Factory
    {
        public ICmd Get(string cmd)
        {
            var _cmd = cmd.ToLower();
            if (_cmd == "environment")
            {
                return new Environment();
            }

            var all = from a in AppDomain.CurrentDomain.GetAssemblies()
                      from t in a.GetTypes()
                      select new { type = t, asm = a };

            // The comparison ignores case, so "search" finds Wi.Cmd.Search. The first match across
            // all loaded assemblies wins.
            var typ = (from b in all
                       where b.type.IsClass && b.type.FullName.ToLower() == $"wi.cmd.{cmd.ToLower()}"
                       select b.type).FirstOrDefault();

            if (typ != null)
                return (ICmd)Activator.CreateInstance(typ);

            return new Invalid();
        }
    }
}

/*
 * Checks by reflection that each listed COM coclass implements exactly two interfaces. One is the
 * empty interface marked with CoClassAttribute, which shares the GUID of the single interface it
 * inherits. The other is the real interface, whose methods match the coclass's own public instance
 * methods one for one in name, parameter types, return type and DispId.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using ClearQuestOleServer;
using Xunit;

namespace Tests
{
    public class ClearQuestOleServerTests
    {
        [Theory]
        [InlineData(typeof(OAdSchemaRevsClass))]
        [InlineData(typeof(OAdSchemasClass))]
        [InlineData(typeof(OAdUserClass))]
        [InlineData(typeof(OAdUsersClass))]
        [InlineData(typeof(ReportMgr8Class))]
        [InlineData(typeof(ReportMgrClass))]
        public void CoclassMembersKeepTheDispIdsOfTheirInterfaces(Type coclass)
        {
            Type[] interfaces = coclass.GetInterfaces();
            Assert.Equal(2, interfaces.Length);
            foreach (Type iface in interfaces)
            {
                MethodInfo[] declared = iface.GetMethods();
                if (iface.GetCustomAttribute<CoClassAttribute>() != null)
                {
                    // The coclass interface adds nothing and shares the IID of the I-interface.
                    Assert.Equal(coclass, iface.GetCustomAttribute<CoClassAttribute>().CoClass);
                    Assert.Empty(declared);
                    Assert.Equal(iface.GUID, iface.GetInterfaces().Single().GUID);
                    continue;
                }
                // DeclaredOnly leaves out the methods inherited from Object, so the count compares
                // only the coclass's own members.
                MethodInfo[] members = coclass.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                Assert.Equal(members.Length, declared.Length);
                foreach (MethodInfo member in members)
                {
                    // Looking up by name and parameter types finds the matching overload when
                    // names repeat.
                    MethodInfo twin = iface.GetMethod(member.Name, member.GetParameters().Select(p => p.ParameterType).ToArray());
                    Assert.NotNull(twin);
                    Assert.Equal(member.ReturnType, twin.ReturnType);
                    // Each coclass member must keep the dispatch ID of its interface twin.
                    Assert.Equal(member.GetCustomAttribute<DispIdAttribute>().Value, twin.GetCustomAttribute<DispIdAttribute>().Value);
                }
            }
        }
    }
}

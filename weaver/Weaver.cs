// Stand-in for Mirror's weaver (run after src compiles): at the start of each [Command]/[ClientRpc]/[TargetRpc] method it inserts
// `if (Mirror.RemoteCalls.Intercept(this, "Name", new object[] { args })) return;` so a call can go over the network; in-process Intercept returns false.
// A [ServerCallback] method starts with `if (!NetworkServer.active) return default;`, a [ClientCallback] one with `if (!NetworkClient.active) return default;`.
using System;
using System.IO;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;

/// <summary>
/// Rewrites the compiled assembly in place with Mono.Cecil; Main does the scan and rewrite, and
/// GuardCallback adds the prologue for the callback attributes.
/// </summary>
public static class Weaver
{
    public static int Main(string[] args)
    {
        // The first argument is the assembly to rewrite and the second is the assembly holding
        // Mirror.RemoteCalls, NetworkServer and NetworkClient; with fewer than two arguments this
        // throws.
        string target = args[0], stubs = args[1];
        var resolver = new DefaultAssemblyResolver();
        // References are resolved from the directory of the second assembly.
        resolver.AddSearchDirectory(Path.GetDirectoryName(Path.GetFullPath(stubs)));
        // Symbols are read and written back only when a .pdb sits beside the target.
        bool symbols = File.Exists(Path.ChangeExtension(target, ".pdb"));
        // InMemory loads the whole file up front, so asm.Write can overwrite the same path at the
        // end.
        var rp = new ReaderParameters { AssemblyResolver = resolver, InMemory = true, ReadSymbols = symbols };
        using var asm = AssemblyDefinition.ReadAssembly(target, rp);
        var module = asm.MainModule;
        // The marker type is added only after a rewrite, so a second run returns here and never
        // inserts the prologues twice.
        if (module.Types.Any(t => t.Name == "<MirrorWoven>")) return 0;
        using var stubsAsm = AssemblyDefinition.ReadAssembly(stubs, new ReaderParameters { AssemblyResolver = resolver });
        var intercept = module.ImportReference(stubsAsm.MainModule.GetType("Mirror.RemoteCalls").Methods.First(m => m.Name == "Intercept"));
        var serverActive = module.ImportReference(stubsAsm.MainModule.GetType("Mirror.NetworkServer").Properties.First(p => p.Name == "active").GetMethod);
        var clientActive = module.ImportReference(stubsAsm.MainModule.GetType("Mirror.NetworkClient").Properties.First(p => p.Name == "active").GetMethod);
        int n = 0;
        foreach (var type in module.GetTypes().ToList())
            foreach (var m in type.Methods)
            {
                var callback = m.CustomAttributes.FirstOrDefault(a => a.AttributeType.Namespace == "Mirror" && (a.AttributeType.Name == "ServerCallbackAttribute" || a.AttributeType.Name == "ClientCallbackAttribute"));
                // The guard goes in first, so on a method that also has a network attribute the
                // Intercept prologue below lands ahead of the guard.
                if (callback != null && m.HasBody) GuardCallback(m, callback.AttributeType.Name == "ServerCallbackAttribute" ? serverActive : clientActive);
                // Only instance methods that return void, have a body and carry one of the three
                // network attributes go on; static or non-void ones are skipped without a message.
                if (!m.HasBody || m.IsStatic || m.ReturnType.MetadataType != MetadataType.Void || !m.CustomAttributes.Any(a => a.AttributeType.Namespace == "Mirror"
                    && (a.AttributeType.Name == "CommandAttribute" || a.AttributeType.Name == "ClientRpcAttribute" || a.AttributeType.Name == "TargetRpcAttribute"))) continue;
                var il = m.Body.GetILProcessor();
                // This is captured before any insertion, so Brfalse targets the original body.
                var first = m.Body.Instructions[0];
                // This pushes this, the method name and an object[] sized to the parameter count,
                // so for Cmd(int a, string b) the array has length 2.
                var ins = new System.Collections.Generic.List<Instruction>
                {
                    il.Create(OpCodes.Ldarg_0), il.Create(OpCodes.Ldstr, m.Name),
                    il.Create(OpCodes.Ldc_I4, m.Parameters.Count), il.Create(OpCodes.Newarr, module.TypeSystem.Object),
                };
                for (int i = 0; i < m.Parameters.Count; i++)
                {
                    var p = m.Parameters[i];
                    ins.Add(il.Create(OpCodes.Dup)); ins.Add(il.Create(OpCodes.Ldc_I4, i)); ins.Add(il.Create(OpCodes.Ldarg, p));
                    // Value types and generic parameters are boxed to fit object[]; a reference
                    // type such as string is stored as it is.
                    if (p.ParameterType.IsValueType || p.ParameterType.IsGenericParameter) ins.Add(il.Create(OpCodes.Box, p.ParameterType));
                    ins.Add(il.Create(OpCodes.Stelem_Ref));
                }
                ins.Add(il.Create(OpCodes.Call, intercept));
                // A false result falls into the original body, while a true result takes the Ret
                // and skips it.
                ins.Add(il.Create(OpCodes.Brfalse, first));
                ins.Add(il.Create(OpCodes.Ret));
                // Each instruction lands directly before the same original instruction, so the
                // list keeps its order.
                foreach (var i in ins) il.InsertBefore(first, i);
                n++;
            }
        // The type is abstract and sealed, so it cannot be instantiated and only serves as the
        // marker checked above.
        module.Types.Add(new TypeDefinition("", "<MirrorWoven>", TypeAttributes.NotPublic | TypeAttributes.Abstract | TypeAttributes.Sealed, module.TypeSystem.Object));
        asm.Write(target, new WriterParameters { WriteSymbols = symbols });
        Console.WriteLine($"Weaver: {n} network methods in {Path.GetFileName(target)}");
        return 0;
    }

    /// <summary>`if (!active) return default;` before the method's first instruction.</summary>
    static void GuardCallback(MethodDefinition m, MethodReference active)
    {
        var il = m.Body.GetILProcessor();
        var first = m.Body.Instructions[0];
        // When the property is true, Brtrue jumps straight to the original body.
        var ins = new System.Collections.Generic.List<Instruction> { il.Create(OpCodes.Call, active), il.Create(OpCodes.Brtrue, first) };
        if (m.ReturnType.MetadataType != MetadataType.Void)
        {
            // A new local cleared by initobj yields default for both value and reference return
            // types.
            var v = new VariableDefinition(m.ReturnType);
            m.Body.Variables.Add(v);
            ins.Add(il.Create(OpCodes.Ldloca, v)); ins.Add(il.Create(OpCodes.Initobj, m.ReturnType)); ins.Add(il.Create(OpCodes.Ldloc, v));
        }
        ins.Add(il.Create(OpCodes.Ret));
        foreach (var i in ins) il.InsertBefore(first, i);
    }
}

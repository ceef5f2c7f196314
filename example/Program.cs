// Builds a small ODX document with the model stand-in in stubs/, then asks the link target views
// what one ECU variant may reference by ID.
using System;
using System.Collections.Generic;
using Vector.ODXStudio.ODXLinkTargetViews;
using Vector.ODXToolset.ODX201Model;

/// <summary>
/// Builds one container holding a shared-data layer reached as a parent, a shared-data library
/// reached only through import links, a protocol, a base variant and two sibling ECU variants. It
/// then prints what each view builder returns when given EV_Diesel.
/// </summary>
internal static class Program
{
    private static void Main()
    {
        var odx = new VOdx();
        var container = new VDiagLayerContainer("DLC_Engine", "Engine");
        odx.DiagLayerContainerCollection().Add(container);

        // a shared-data parent and a shared-data library for imports
        var common = Layer(container, new VEcuSharedData("ESD_Common", "Common"));
        // Common is reached as the protocol's parent, while Library is reached only through the
        // import links on BV_Engine and EV_Diesel, so the output contrasts the two ways of
        // reaching a shared-data layer.
        var library = Layer(container, new VEcuSharedData("ESD_Library", "Library"));
        Dop(common, new VDataObjectProp("DOP_Temperature", "Temperature_Common"));
        Dop(library, new VDataObjectProp("DOP_Pressure", "Pressure_Library"));
        // DOP_Temperature is also defined in Common and in BV_Engine, so the printed views show
        // which of the three elements that ID is paired with when seen from EV_Diesel.
        Dop(library, new VDataObjectProp("DOP_Temperature", "Temperature_Library"));
        Unit(library, new VUnit("UNIT_Bar", "bar_Library"));

        // a protocol with the shared-data parent
        var protocol = Layer(container, new VProtocol("PR_UDS", "UDS"));
        // Parent refs and import links carry only the target's ID string, which has to match the
        // ID given to a layer created above.
        protocol.ParentRefCollection().Add(new VEcuSharedDataRef("ESD_Common"));
        protocol.DiagCommProxyCollection().Add(new VDiagService("DS_TesterPresent", "TesterPresent_UDS"));
        // The only units are degC_UDS on the protocol and bar_Library in the imported library;
        // EV_Diesel has none of its own, so every entry of the Units view comes from another
        // layer.
        Unit(protocol, new VUnit("UNIT_Celsius", "degC_UDS"));

        // a base variant under the protocol that imports the library
        var baseVariant = Layer(container, new VBaseVariant("BV_Engine", "Engine"));
        baseVariant.ParentRefCollection().Add(new VProtocolRef("PR_UDS"));
        baseVariant.EcuSharedDataLinkCollection().Add(new VEcuSharedDataLink("ESD_Library"));
        Dop(baseVariant, new VDataObjectProp("DOP_Speed", "Speed_Engine"));
        Dop(baseVariant, new VDataObjectProp("DOP_Temperature", "Temperature_Engine"));
        Dop(baseVariant, new VDtcDop("DTC_Engine", "Dtc_Engine"));
        baseVariant.DiagCommProxyCollection().Add(new VDiagService("DS_ReadSpeed", "ReadSpeed_Engine"));

        // two ECU variants of the base variant; the first imports the library too
        var diesel = Layer(container, new VEcuVariant("EV_Diesel", "Diesel"));
        diesel.ParentRefCollection().Add(new VBaseVariantRef("BV_Engine"));
        diesel.EcuSharedDataLinkCollection().Add(new VEcuSharedDataLink("ESD_Library"));
        // DOP_Speed is defined here and in BV_Engine, so the same ID occurs at two levels of the
        // inheritance chain.
        Dop(diesel, new VDataObjectProp("DOP_Speed", "Speed_Diesel"));
        diesel.DiagCommProxyCollection().Add(new VSingleEcuJob("JOB_Regenerate", "Regenerate_Diesel"));

        // EV_Petrol is a sibling of EV_Diesel under BV_Engine, so its DOP_Lambda and its own
        // DS_ReadSpeed show whether a view for Diesel pulls in elements of another branch.
        var petrol = Layer(container, new VEcuVariant("EV_Petrol", "Petrol"));
        petrol.ParentRefCollection().Add(new VBaseVariantRef("BV_Engine"));
        Dop(petrol, new VDataObjectProp("DOP_Lambda", "Lambda_Petrol"));
        petrol.DiagCommProxyCollection().Add(new VDiagService("DS_ReadSpeed", "ReadSpeed_Petrol"));

        Console.WriteLine("Seen from ECU variant " + diesel.GetId() + ":");
        // Each builder is made fresh and handed the layer; Names drains the returned view's
        // enumerator into text before Print writes it.
        Print("Data pool", Names(new OpBuildIdrefDiagLayerDataPoolView().CreateIdrefDiagLayerDataPoolView(diesel).GetEnumerator()));
        Print("Data object props", Names(new OpBuildIdrefDataObjectPropView().CreateIdrefDataObjectPropView(diesel).GetEnumerator()));
        Print("DOPs of every kind", Names(new OpBuildIdrefDopBaseView().CreateIdrefDopBaseView(diesel).GetEnumerator()));
        Print("Diag services and jobs", Names(new OpBuildIdrefDiagCommView().CreateIdrefDiagCommView(diesel).GetEnumerator()));
        Print("Units", Names(new OpBuildIdrefUnitView().CreateIdrefUnitView(diesel).GetEnumerator()));

        // FindDop returns a DOP typed as VOdxElement, so a builder can be fed something that is
        // not a diag layer; the output line then reports whether the builder gave null.
        VOdxElement notALayer = FindDop(baseVariant, "DOP_Speed");
        IdrefDataObjectPropView none = new OpBuildIdrefDataObjectPropView().CreateIdrefDataObjectPropView(notALayer);
        Console.WriteLine();
        Console.WriteLine("Builder called with " + notALayer.GetId() + " (not a layer): "
            + (none == null ? "no view was built" : "a view was built"));
    }

    /// <summary>
    /// Adds the layer to the container and gives it an empty data dictionary spec. Dop and Unit
    /// dereference that spec without a check, so every layer they touch must come from here.
    /// Returning T keeps the concrete type, so callers can still reach ParentRefCollection or
    /// EcuSharedDataLinkCollection.
    /// </summary>
    private static T Layer<T>(VDiagLayerContainer container, T layer) where T : VDiagLayer
    {
        container.DiagLayerCollection().Add(layer);
        layer.SetDiagDataDictionarySpec(new VDiagDataDictionarySpec());
        return layer;
    }

    private static void Dop(VDiagLayer layer, VDopBase dop)
    {
        layer.GetDiagDataDictionarySpec().DopBaseCollection().Add(dop);
    }

    private static void Unit(VDiagLayer layer, VUnit unit)
    {
        VDiagDataDictionarySpec spec = layer.GetDiagDataDictionarySpec();
        // The unit spec is created with a layer's first unit and reused for later ones, so layers
        // that never get a unit keep no unit spec at all.
        if (!spec.HasUnitSpec())
        {
            spec.SetUnitSpec(new VUnitSpec());
        }
        spec.GetUnitSpec().UnitCollection().Add(unit);
    }

    private static VOdxElement FindDop(VDiagLayer layer, string id)
    {
        // Linear search over the layer's DOPs by exact, case-sensitive ID; the first match wins,
        // and null comes back when nothing matches.
        foreach (VDopBase dop in layer.GetDiagDataDictionarySpec().DopBaseCollection())
        {
            if (dop.GetId() == id)
            {
                return dop;
            }
        }
        return null;
    }

    /// <summary>Each entry of a view as "ID -> short name", as the view enumerates them.</summary>
    private static List<string> Names<T>(IEnumerator<KeyValuePair<string, T>> view) where T : VOdxElement
    {
        var names = new List<string>();
        // The enumerator is read once, front to back, and never reset, so the list keeps the
        // view's own order; a null value would throw at GetShortName.
        while (view.MoveNext())
        {
            names.Add(view.Current.Key + " -> " + view.Current.Value.GetShortName());
        }
        return names;
    }

    private static void Print(string title, List<string> names)
    {
        Console.WriteLine();
        // A view with no entries still prints its title, with a count of 0.
        Console.WriteLine("  " + title + " (" + names.Count + "):");
        foreach (string name in names)
        {
            Console.WriteLine("    " + name);
        }
    }
}

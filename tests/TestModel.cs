/*
 * Shared fixtures for the view tests. Doc builds one document holding every layer kind with fixed
 * parent refs and imports, and Visible states whose own entries each layer's views must contain.
 * Kind pairs, for each layer view, a way to add one element of that kind to a layer with a way to
 * build the view through its builder and flatten it into a dictionary, so the theories can treat
 * all views alike. Every comparison goes through Keys, which sorts ordinally and joins with
 * commas, so sets of IDs compare as plain strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vector.ODXStudio.ODXLinkTargetViews;
using Vector.ODXToolset.ODX201Model;
using Xunit;

namespace ODXLinkTargetViews.Tests
{
    /// <summary>
    /// One document with every layer kind: PR has the parent ESD, FG the parents ESD and PR, BV the
    /// parents ESD and FG, EV1 and EV2 the parents ESD and BV (shared data listed first); every
    /// hierarchy layer imports LIB, and ESD links LIB too.
    /// </summary>
    internal sealed class Doc
    {
        /// <summary>
        /// All layers live in one container inside Odx, which document-wide views read from.
        /// </summary>
        public readonly VOdx Odx = new VOdx();
        public readonly VDiagLayerContainer Container = new VDiagLayerContainer("DLC", "DLC");
        public readonly VEcuSharedData Esd, Lib;
        public readonly VProtocol Pr;
        public readonly VFunctionalGroup Fg;
        public readonly VBaseVariant Bv;
        public readonly VEcuVariant Ev1, Ev2;

        /// <summary>The layers whose own entries each layer sees, by layer ID.</summary>
        public static readonly Dictionary<string, string[]> Visible = new Dictionary<string, string[]>
        {
            { "ESD", new[] { "ESD" } },
            { "LIB", new[] { "LIB" } },
            { "PR", new[] { "PR", "ESD", "LIB" } },
            { "FG", new[] { "FG", "PR", "ESD", "LIB" } },
            { "BV", new[] { "BV", "FG", "PR", "ESD", "LIB" } },
            { "EV1", new[] { "EV1", "EV2", "BV", "FG", "PR", "ESD", "LIB" } },
            { "EV2", new[] { "EV2", "EV1", "BV", "FG", "PR", "ESD", "LIB" } },
        };

        /// <summary>
        /// Visible mirrors the structure built here. EV1 and EV2 see each other as siblings under
        /// BV, and ESD sees only itself even though it links LIB, so an ECU-shared-data layer's
        /// imports are expected to stay out of its views.
        /// </summary>
        public Doc()
        {
            Odx.DiagLayerContainerCollection().Add(Container);
            Esd = Layer(new VEcuSharedData("ESD", "ESD"));
            Lib = Layer(new VEcuSharedData("LIB", "LIB"));
            // Every hierarchy layer lists ESD first, which the precedence tests rely on when they
            // expect a later, non-shared parent to win.
            Pr = Layer(new VProtocol("PR", "PR"), new VEcuSharedDataRef("ESD"));
            Fg = Layer(new VFunctionalGroup("FG", "FG"), new VEcuSharedDataRef("ESD"), new VProtocolRef("PR"));
            Bv = Layer(new VBaseVariant("BV", "BV"), new VEcuSharedDataRef("ESD"), new VFunctionalGroupRef("FG"));
            Ev1 = Layer(new VEcuVariant("EV1", "EV1"), new VEcuSharedDataRef("ESD"), new VBaseVariantRef("BV"));
            Ev2 = Layer(new VEcuVariant("EV2", "EV2"), new VEcuSharedDataRef("ESD"), new VBaseVariantRef("BV"));
            foreach (VDiagLayer layer in Layers)
            {
                // LIB is skipped so it never imports itself.
                if (layer != Lib)
                {
                    layer.EcuSharedDataLinkCollection().Add(new VEcuSharedDataLink("LIB"));
                }
            }
        }

        /// <summary>
        /// Returns a new array on each call, in container order. SdgCaptions relies on EV2 coming
        /// last.
        /// </summary>
        public IEnumerable<VDiagLayer> Layers => new VDiagLayer[] { Esd, Lib, Pr, Fg, Bv, Ev1, Ev2 };

        /// <summary>
        /// Adds the layer to the container and appends the parent refs in the order given. The cast
        /// runs only when refs are passed, and going through VDiagLayer lets the type parameter
        /// convert to the derived hierarchy type.
        /// </summary>
        public T Layer<T>(T layer, params VParentRef[] parents) where T : VDiagLayer
        {
            Container.DiagLayerCollection().Add(layer);
            foreach (VParentRef parent in parents)
            {
                ((VHierarchyElement)(VDiagLayer)layer).ParentRefCollection().Add(parent);
            }
            return layer;
        }

        public static VDiagDataDictionarySpec Spec(VDiagLayer layer)
        {
            // The data dictionary spec is created on first use, so Kind.Add can be called many
            // times for one layer.
            if (!layer.HasDiagDataDictionarySpec())
            {
                layer.SetDiagDataDictionarySpec(new VDiagDataDictionarySpec());
            }
            return layer.GetDiagDataDictionarySpec();
        }

        public static VUnitSpec UnitSpec(VDiagLayer layer)
        {
            // The unit spec inside it is created on first use in the same way.
            if (!Spec(layer).HasUnitSpec())
            {
                Spec(layer).SetUnitSpec(new VUnitSpec());
            }
            return Spec(layer).GetUnitSpec();
        }

        /// <summary>
        /// Returns dop with its own type, so callers keep a typed reference.
        /// </summary>
        public static T Dop<T>(VDiagLayer layer, T dop) where T : VDopBase
        {
            Spec(layer).DopBaseCollection().Add(dop);
            return dop;
        }

        /// <summary>
        /// Drains an enumerator into a dictionary. Dictionary.Add throws ArgumentException on a
        /// repeated key, so any view that yields an ID twice fails the test here.
        /// </summary>
        public static Dictionary<string, object> Map<T>(IEnumerator<KeyValuePair<string, T>> entries)
        {
            var map = new Dictionary<string, object>();
            while (entries.MoveNext())
            {
                map.Add(entries.Current.Key, entries.Current.Value);
            }
            return map;
        }

        /// <summary>
        /// Ordinal order is culture-independent (EV1.job sorts before EV1.x), so expected strings
        /// can be written out by hand.
        /// </summary>
        public static string Keys(Dictionary<string, object> view) => string.Join(",", view.Keys.OrderBy(k => k, StringComparer.Ordinal));

        public static string Keys(IEnumerable<string> keys) => string.Join(",", keys.OrderBy(k => k, StringComparer.Ordinal));
    }

    /// <summary>
    /// One layer view: how an element of its kind is added to a layer, and how the program builds
    /// the view through its builder.
    /// </summary>
    internal sealed class Kind
    {
        public string Name;
        /// <summary>
        /// Adds an element whose ID and short name are both the given ID, and returns it so
        /// identity can be checked.
        /// </summary>
        public Func<VDiagLayer, string, object> Add;
        /// <summary>
        /// Builds the kind's view of the layer through the program's builder and flattens it with
        /// Doc.Map.
        /// </summary>
        public Func<VDiagLayer, Dictionary<string, object>> View;
        /// <summary>The view leaves a protocol's own entries out.</summary>
        public bool SkipsProtocolOwn;
        /// <summary>The view builds parents with their imports.</summary>
        public bool ParentImports;

        /// <summary>
        /// One Kind per view, keyed by Name. TableRow puts each row in a new table with ID suffix
        /// -T, and only DiagVariable and VariableGroup set the two flags.
        /// </summary>
        public static readonly Dictionary<string, Kind> All = new Kind[]
        {
            new Kind { Name = "DataObjectProp", Add = (l, id) => Doc.Dop(l, new VDataObjectProp(id, id)),
                View = l => Doc.Map(new OpBuildIdrefDataObjectPropView().CreateIdrefDataObjectPropView(l).GetEnumerator()) },
            new Kind { Name = "DopBase", Add = (l, id) => Doc.Dop(l, new VMux(id, id)),
                View = l => Doc.Map(new OpBuildIdrefDopBaseView().CreateIdrefDopBaseView(l).GetEnumerator()) },
            new Kind { Name = "DtcDop", Add = (l, id) => Doc.Dop(l, new VDtcDop(id, id)),
                View = l => Doc.Map(new OpBuildIdrefDtcDopView().CreateIdrefDtcDopView(l).GetEnumerator()) },
            new Kind { Name = "BasicStructure", Add = (l, id) => Doc.Dop(l, new VStructure(id, id)),
                View = l => Doc.Map(new OpBuildIdrefBasicStructureView().CreateBasicStructureView(l).GetEnumerator()) },
            new Kind { Name = "EnvData", Add = (l, id) => Doc.Dop(l, new VEnvData(id, id)),
                View = l => Doc.Map(new OpBuildIdrefEnvDataView().CreateEnvDataView(l).GetEnumerator()) },
            new Kind { Name = "EnvDataDesc", Add = (l, id) => Doc.Dop(l, new VEnvDataDesc(id, id)),
                View = l => Doc.Map(new OpBuildIdrefEnvDataDescView().CreateEnvDataDescView(l).GetEnumerator()) },
            new Kind { Name = "Table", Add = (l, id) => Put(Doc.Spec(l).TableCollection(), new VTable(id, id)),
                View = l => Doc.Map(new OpBuildIdrefTableView().CreateTableView(l).GetEnumerator()) },
            new Kind { Name = "TableRow", Add = (l, id) => Put(Put(Doc.Spec(l).TableCollection(), new VTable(id + "-T", "T")).RowWrapperCollection(), new VTableRow(id, id)),
                View = l => Doc.Map(new OpBuildIdrefTableRowView().CreateTableRowView(l).GetEnumerator()) },
            new Kind { Name = "Unit", Add = (l, id) => Put(Doc.UnitSpec(l).UnitCollection(), new VUnit(id, id)),
                View = l => Doc.Map(new OpBuildIdrefUnitView().CreateIdrefUnitView(l).GetEnumerator()) },
            new Kind { Name = "PhysicalDimension", Add = (l, id) => Put(Doc.UnitSpec(l).PhysicalDimensionCollection(), new VPhysicalDimension(id, id)),
                View = l => Doc.Map(new OpBuildIdrefPhysicalDimensionView().CreateIdrefPhysicalDimensionView(l).GetEnumerator()) },
            new Kind { Name = "DiagComm", Add = (l, id) => Put(l.DiagCommProxyCollection(), new VDiagService(id, id)),
                View = l => Doc.Map(new OpBuildIdrefDiagCommView().CreateIdrefDiagCommView(l).GetEnumerator()) },
            new Kind { Name = "Request", Add = (l, id) => Put(l.RequestCollection(), new VRequest(id, id)),
                View = l => Doc.Map(new OpBuildIdrefRequestView().CreateIdrefRequestView(l).GetEnumerator()) },
            new Kind { Name = "PosResponse", Add = (l, id) => Put(l.ResponseCollection(), new VPosResponse(id, id)),
                View = l => Doc.Map(new OpBuildIdrefPosResponseView().CreateIdrefPosResponseView(l).GetEnumerator()) },
            new Kind { Name = "NegResponse", Add = (l, id) => Put(l.ResponseCollection(), new VNegResponse(id, id)),
                View = l => Doc.Map(new OpBuildIdrefNegResponseView().CreateIdrefNegResponseView(l).GetEnumerator()) },
            new Kind { Name = "FunctClass", Add = (l, id) => Put(l.FunctClassCollection(), new VFunctClass(id, id)),
                View = l => Doc.Map(new OpBuildIdrefFunctClassView().CreateIdrefFunctClassView(l).GetEnumerator()) },
            new Kind { Name = "DiagVariable", Add = (l, id) => Put(l.DiagVariableProxyCollection(), new VDiagVariable(id, id)),
                View = l => Doc.Map(new OpBuildIdrefDiagVariableView().CreateDiagVariableView(l).GetEnumerator()),
                SkipsProtocolOwn = true, ParentImports = true },
            new Kind { Name = "VariableGroup", Add = (l, id) => Put(l.VariableGroupCollection(), new VVariableGroup(id, id)),
                View = l => Doc.Map(new OpBuildIdrefVariableGroupView().CreateVariableGroupView(l).GetEnumerator()),
                SkipsProtocolOwn = true, ParentImports = true },
        }.ToDictionary(k => k.Name);

        /// <summary>
        /// Feeds the theories one name per kind.
        /// </summary>
        public static IEnumerable<object[]> Names => All.Keys.Select(name => new object[] { name });

        /// <summary>
        /// Adds item and hands it back typed as T, so each Add lambda returns the element itself in
        /// one expression.
        /// </summary>
        private static T Put<T, TItem>(VOdxCollection<TItem> collection, T item) where T : TItem
        {
            collection.Add(item);
            return item;
        }

        /// <summary>
        /// Adds one element "LAYER.x" to every layer of the document (and what extra adds), then
        /// checks the view of every layer against Doc.Visible.
        /// </summary>
        public void SeenFromEveryLayer(Action<VDiagLayer> extra = null, params string[] extraVisible)
        {
            var doc = new Doc();
            foreach (VDiagLayer layer in doc.Layers)
            {
                // Every layer gets its elements before any view is read, so each view sees the
                // complete document.
                Add(layer, layer.GetId() + ".x");
                extra?.Invoke(layer);
            }
            foreach (VDiagLayer layer in doc.Layers)
            {
                // For every layer visible from this one (PR dropped when the kind skips protocol
                // entries), the layer's ID joined with each suffix; for example, BV with extra e
                // gives BV.x and BV.e.
                IEnumerable<string> expected = Doc.Visible[layer.GetId()]
                    .Where(id => !(SkipsProtocolOwn && id == "PR"))
                    .SelectMany(id => new[] { "x" }.Concat(extraVisible).Select(suffix => id + "." + suffix));
                // Comparing full key lists also catches unexpected entries, such as extras that
                // are not listed as visible.
                Assert.Equal(Doc.Keys(expected), Doc.Keys(View(layer)));
            }
        }

        /// <summary>
        /// The view name is used wherever a Kind is printed.
        /// </summary>
        public override string ToString() => Name;
    }
}

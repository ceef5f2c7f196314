/*
 * Exercises each view builder of the library once. Most tests go through the shared Doc and Kind
 * fixtures: every kind's view is checked from every layer, with extra elements of neighbouring
 * kinds that the view must either include or leave out. The other tests build their own documents
 * for the data pool, document-wide diagnostic communications, SDG captions and comparam refs.
 * Every view is read through Doc.Map and Doc.Keys, so assertions compare sorted, comma-joined IDs,
 * and a view that yields a key twice fails. ComparamDoc supplies a separate three-layer hierarchy
 * for the comparam views, and Caption attaches the SDG captions that both test classes use.
 */
using System.Collections.Generic;
using System.Linq;
using Vector.ODXStudio.ODXLinkTargetViews;
using Vector.ODXToolset.ODX201Model;
using Xunit;

namespace ODXLinkTargetViews.Tests
{
    /// <summary>
    /// One test per job of the library, through the builders as a caller uses them.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void DataPoolOfEveryLayerKind()
        {
            var doc = new Doc();
            foreach (VDiagLayer layer in doc.Layers)
            {
                IdrefDiagLayerDataPoolView pool = new OpBuildIdrefDiagLayerDataPoolView().CreateIdrefDiagLayerDataPoolView(layer);
                // The data pool is keyed by layer IDs, so each layer's pool must hold exactly the
                // layers listed for it in Doc.Visible. The builder and the static Create must give
                // the same keys.
                Assert.Equal(Doc.Keys(Doc.Visible[layer.GetId()]), Doc.Keys(pool.Select(kvp => kvp.Key)));
                Assert.Equal(Doc.Keys(pool.Select(kvp => kvp.Key)), Doc.Keys(IdrefDiagLayerDataPoolView.Create(layer).Select(kvp => kvp.Key)));
            }
            // FG's pool reaches its parent PR but not its child BV: entries flow only from parent
            // to child.
            IdrefDiagLayerDataPoolView fgPool = IdrefDiagLayerDataPoolView.Create(doc.Fg);
            Assert.True(fgPool.Contains(doc.Pr));
            Assert.False(fgPool.Contains(doc.Bv));
        }

        [Fact]
        public void DataObjectProps()
        {
            // The structure added next to each layer's x entry must stay out of the DataObjectProp
            // view, because no extra suffix is passed as visible.
            Kind.All["DataObjectProp"].SeenFromEveryLayer(l => Doc.Dop(l, new VStructure(l.GetId() + ".s", "S")));

            // A comparam spec is also accepted as a root, and its own DOP collection then forms
            // the whole view.
            var spec = new VComparamSpec("CS", "CS");
            spec.DataObjectPropCollection().Add(new VDataObjectProp("CS.dop", "D"));
            IdrefDataObjectPropView view = new OpBuildIdrefDataObjectPropView().CreateIdrefDataObjectPropView((VOdxElement)spec);
            Assert.Equal("CS.dop", Doc.Keys(Doc.Map(view.GetEnumerator())));
        }

        [Fact]
        public void DopsOfEveryKind()
        {
            // Besides the VMux that Kind adds as x, all nine DOP kinds below must appear in the
            // DopBase view from every layer, so suffixes 1 to 9 are listed as visible.
            Kind.All["DopBase"].SeenFromEveryLayer(l =>
            {
                string id = l.GetId();
                Doc.Dop(l, new VDataObjectProp(id + ".1", "D"));
                Doc.Dop(l, new VDtcDop(id + ".2", "D"));
                Doc.Dop(l, new VEnvDataDesc(id + ".3", "D"));
                Doc.Dop(l, new VStaticField(id + ".4", "D"));
                Doc.Dop(l, new VDynamicLengthField(id + ".5", "D"));
                Doc.Dop(l, new VDynamicEndmarkerField(id + ".6", "D"));
                Doc.Dop(l, new VEndOfPduField(id + ".7", "D"));
                Doc.Dop(l, new VStructure(id + ".8", "D"));
                Doc.Dop(l, new VEnvData(id + ".9", "D"));
            }, "1", "2", "3", "4", "5", "6", "7", "8", "9");
        }

        [Fact]
        public void DtcDops()
        {
            // A plain DOP placed next to the DTC DOP must not show up in the DtcDop view.
            Kind.All["DtcDop"].SeenFromEveryLayer(l => Doc.Dop(l, new VDataObjectProp(l.GetId() + ".d", "D")));
        }

        [Fact]
        public void BasicStructures()
        {
            // The VEnvData is expected in the BasicStructure view (suffix e is listed), while the
            // plain DOP is not.
            Kind.All["BasicStructure"].SeenFromEveryLayer(l =>
            {
                Doc.Dop(l, new VEnvData(l.GetId() + ".e", "E"));
                Doc.Dop(l, new VDataObjectProp(l.GetId() + ".d", "D"));
            }, "e");
        }

        [Fact]
        public void EnvData()
        {
            // A structure must not be counted as env data.
            Kind.All["EnvData"].SeenFromEveryLayer(l => Doc.Dop(l, new VStructure(l.GetId() + ".s", "S")));
        }

        [Fact]
        public void EnvDataDescs()
        {
            // Env data must not be counted as an env-data description.
            Kind.All["EnvDataDesc"].SeenFromEveryLayer(l => Doc.Dop(l, new VEnvData(l.GetId() + ".e", "E")));
        }

        [Fact]
        public void Tables()
        {
            // No extra elements: each layer's view must hold just the x entries of the layers
            // Doc.Visible lists for it.
            Kind.All["Table"].SeenFromEveryLayer();
        }

        [Fact]
        public void TableRows()
        {
            // Each row sits in its own table, which Kind.Add creates, and only rows are expected
            // in this view.
            Kind.All["TableRow"].SeenFromEveryLayer();
        }

        [Fact]
        public void Units()
        {
            Kind.All["Unit"].SeenFromEveryLayer();

            // A comparam spec's unit spec is a root of its own, so its unit is the whole view.
            var spec = new VComparamSpec("CS", "CS");
            spec.SetUnitSpec(new VUnitSpec());
            spec.GetUnitSpec().UnitCollection().Add(new VUnit("CS.unit", "U"));
            IdrefUnitView view = new OpBuildIdrefUnitView().CreateIdrefUnitView((VOdxElement)spec);
            Assert.Equal("CS.unit", Doc.Keys(Doc.Map(view.GetEnumerator())));
        }

        [Fact]
        public void PhysicalDimensions()
        {
            Kind.All["PhysicalDimension"].SeenFromEveryLayer();

            // As with units, the spec's unit spec supplies the only physical dimension.
            var spec = new VComparamSpec("CS", "CS");
            spec.SetUnitSpec(new VUnitSpec());
            spec.GetUnitSpec().PhysicalDimensionCollection().Add(new VPhysicalDimension("CS.dim", "P"));
            IdrefPhysicalDimensionView view = new OpBuildIdrefPhysicalDimensionView().CreateIdrefPhysicalDimensionView((VOdxElement)spec);
            Assert.Equal("CS.dim", Doc.Keys(Doc.Map(view.GetEnumerator())));
        }

        [Fact]
        public void DiagServicesAndSingleEcuJobs()
        {
            // A single ECU job in the same proxy collection must appear beside the services, so
            // suffix job is visible.
            Kind.All["DiagComm"].SeenFromEveryLayer(l => l.DiagCommProxyCollection().Add(new VSingleEcuJob(l.GetId() + ".job", "J")), "job");
        }

        [Fact]
        public void DiagCommsOfEveryLayerOfADocument()
        {
            var doc = new Doc();
            foreach (VDiagLayer layer in doc.Layers)
            {
                Kind.All["DiagComm"].Add(layer, layer.GetId() + ".x");
            }
            doc.Ev1.DiagCommProxyCollection().Add(new VSingleEcuJob("EV1.job", "J"));
            // EV2 gets a second element carrying EV1's ID, with a different short name, to test
            // how document-wide duplicates are handled.
            doc.Ev2.DiagCommProxyCollection().Add(new VDiagService("EV1.x", "Duplicate"));

            // This view spans every layer in the document rather than one layer's inheritance.
            var view = new IdrefAllDiagCommsView(doc.Odx);

            // Eight keys and not nine: the duplicate EV1.x is listed once (Doc.Map would throw
            // otherwise). Find returns the element whose short name is EV1.x, which is EV1's, and
            // EV1 comes before EV2 in the container.
            Assert.Equal("BV.x,ESD.x,EV1.job,EV1.x,EV2.x,FG.x,LIB.x,PR.x", Doc.Keys(Doc.Map(view.GetEnumerator())));
            Assert.Equal("EV1.x", view.Find("EV1.x").GetShortName());
        }

        [Fact]
        public void Requests()
        {
            Kind.All["Request"].SeenFromEveryLayer();
        }

        [Fact]
        public void PosResponses()
        {
            Kind.All["PosResponse"].SeenFromEveryLayer(l => l.ResponseCollection().Add(new VNegResponse(l.GetId() + ".neg", "N")));
        }

        [Fact]
        public void NegResponses()
        {
            Kind.All["NegResponse"].SeenFromEveryLayer(l => l.ResponseCollection().Add(new VPosResponse(l.GetId() + ".pos", "P")));
        }

        [Fact]
        public void FunctClasses()
        {
            Kind.All["FunctClass"].SeenFromEveryLayer();
        }

        [Fact]
        public void DiagVariables()
        {
            Kind.All["DiagVariable"].SeenFromEveryLayer();
        }

        [Fact]
        public void VariableGroups()
        {
            Kind.All["VariableGroup"].SeenFromEveryLayer();
        }

        [Fact]
        public void SdgCaptions()
        {
            var doc = new Doc();
            VDataObjectProp dop = null;
            foreach (VDiagLayer layer in doc.Layers)
            {
                // Layers ends with EV2, so dop ends up as EV2's DOP. Each caption hangs on a
                // layer's DOP here, not on the layer itself.
                dop = Doc.Dop(layer, new VDataObjectProp(layer.GetId() + ".dop", "D"));
                Caption(dop, layer.GetId() + ".c");
            }
            Caption(doc.Container, "DLC.c");
            var builder = new OpBuildIdrefSdgCaptionView();

            // dop is EV2's: it resolves to EV2, whose data pool is walked
            Assert.Equal(Doc.Keys(Doc.Visible["EV2"].Select(id => id + ".c")), Doc.Keys(Doc.Map(builder.CreateSdgCaptionView(dop).GetEnumerator())));
            // For the container itself, every caption inside it is listed: the seven DOP captions
            // plus DLC.c.
            Assert.Equal("BV.c,DLC.c,ESD.c,EV1.c,EV2.c,FG.c,LIB.c,PR.c", Doc.Keys(Doc.Map(builder.CreateSdgCaptionView((VOdxElement)doc.Container).GetEnumerator())));
            // The local view stops at the DOP's own SDGs.
            Assert.Equal("EV2.c", Doc.Keys(Doc.Map(builder.CreateSdgCaptionViewLocal(dop).GetEnumerator())));
        }

        [Fact]
        public void ComparamsOfALayer()
        {
            var doc = new ComparamDoc();
            // BV reaches CS through FG and PR.
            ValidComparamsAndRefsView view = new OpBuildValidComparamsAndRefsView().CreateComparamsAndRefsView(doc.Bv);

            // There is one entry per comparam of CS. Each maps to the nearest ref: CP2 to BV's own
            // ref, CP1 to PR's ref, and CP3, which no layer refs, to null.
            Assert.Equal(4, view.Count());
            Assert.Same(doc.BvRef2, view.GetValue(doc.Cp[2]));
            Assert.Same(doc.PrRef1, view.GetValue(doc.Cp[1]));
            Assert.True(view.Contains(doc.Cp[3], null));
        }

        [Fact]
        public void ComparamsOfALogicalLink()
        {
            var doc = new ComparamDoc();
            // The link names PR and BV but no functional group, and it refs CP3 itself.
            VLinkComparamRef linkRef = doc.Link("LL", "PR", null, "BV", "CP3");

            ValidComparamsAndLinkRefsView view = new OpBuildValidComparamsAndLinkRefsView().CreateComparamsAndLinkRefsView(doc.LastLink, false);

            Assert.Equal(4, view.Count());
            // The link's own ref fills CP3, which no layer refs.
            Assert.Same(linkRef, view.GetValue(doc.Cp[3]));
            // Refs made by the named base variant still fill the comparams the link leaves alone.
            Assert.Same(doc.BvRef2, view.GetValue(doc.Cp[2]));
        }

        /// <summary>
        /// Wraps a caption, whose ID and short name are both id, in a new SDG on owner, so caption
        /// views key it by that ID. The rule tests use it as well.
        /// </summary>
        internal static VSdgCaption Caption(VOdxElement owner, string id)
        {
            var sdg = new VSdg();
            var caption = new VSdgCaption(id, id);
            sdg.SetSdgCaption(caption);
            owner.SdgCollection().Add(sdg);
            return caption;
        }
    }

    /// <summary>
    /// The protocol PR uses the comparam spec CS with CP1..CP4; PR refs CP1, the functional group
    /// FG (parent PR) refs CP4, the base variant BV (parent FG) refs CP2.
    /// </summary>
    internal sealed class ComparamDoc
    {
        public readonly VOdx Odx = new VOdx();
        public readonly VDiagLayerContainer Container = new VDiagLayerContainer("DLC", "DLC");
        /// <summary>
        /// Comparams keyed by their number, 1 to 4, filled in the constructor.
        /// </summary>
        public readonly Dictionary<int, VComparam> Cp = new Dictionary<int, VComparam>();
        public readonly VProtocol Pr = new VProtocol("PR", "PR");
        public readonly VFunctionalGroup Fg = new VFunctionalGroup("FG", "FG");
        public readonly VBaseVariant Bv = new VBaseVariant("BV", "BV");
        /// <summary>
        /// The refs each layer makes, kept so tests can compare them by identity.
        /// </summary>
        public readonly VComparamRef PrRef1, FgRef4, BvRef2;
        /// <summary>
        /// Set by Link, which tests call before they read it.
        /// </summary>
        public VLogicalLink LastLink;

        public ComparamDoc()
        {
            var spec = new VComparamSpec("CS", "CS");
            // The spec is registered in the document so that PR's spec link, by the ID CS, has a
            // target.
            Odx.ComparamSpecCollection().Add(spec);
            for (int i = 1; i <= 4; i++)
            {
                Cp[i] = new VComparam("CP" + i, "CP" + i);
                spec.ComparamCollection().Add(Cp[i]);
            }
            Odx.DiagLayerContainerCollection().Add(Container);
            Container.DiagLayerCollection().Add(Pr);
            Container.DiagLayerCollection().Add(Fg);
            Container.DiagLayerCollection().Add(Bv);
            // Only PR refs the spec; FG and BV reach it through their parent refs.
            Pr.SetComparamSpecRef(new VComparamSpecLink("CS"));
            Fg.ParentRefCollection().Add(new VProtocolRef("PR"));
            Bv.ParentRefCollection().Add(new VFunctionalGroupRef("FG"));
            PrRef1 = Ref(Pr.ComparamRefCollection(), "CP1");
            FgRef4 = Ref(Fg.ComparamRefCollection(), "CP4");
            BvRef2 = Ref(Bv.ComparamRefCollection(), "CP2");
        }

        /// <summary>
        /// Adds a ref to the comparam with that ID and returns it, so tests can check it by
        /// identity.
        /// </summary>
        public static VComparamRef Ref(VComparamRefCollection refs, string comparamId)
        {
            var comparamRef = new VComparamRef(comparamId);
            refs.Add(comparamRef);
            return comparamRef;
        }

        /// <summary>A logical link with the given layer refs (null: none) and one link comparam ref.</summary>
        public VLinkComparamRef Link(string id, string protocol, string functionalGroup, string baseVariant, string comparamId)
        {
            // Each call replaces LastLink, but every link built stays in the document.
            LastLink = new VLogicalLink(id, id);
            Odx.LogicalLinkCollection().Add(LastLink);
            // A null argument leaves that layer ref unset.
            if (protocol != null) LastLink.SetProtocolRef(new VProtocolRef(protocol));
            if (functionalGroup != null) LastLink.SetFunctionalGroupRef(new VFunctionalGroupRef(functionalGroup));
            if (baseVariant != null) LastLink.SetBaseVariantRef(new VBaseVariantRef(baseVariant));
            var linkRef = new VLinkComparamRef(comparamId);
            LastLink.LinkComparamRefCollection().Add(linkRef);
            return linkRef;
        }
    }
}

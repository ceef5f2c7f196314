/*
 * Runs the inheritance rules against every layer view that Kind describes, as xUnit theories fed
 * with Kind.Names, plus facts for the data pool, builder arguments and SDG captions. Each theory
 * builds a fresh Doc, adds elements through the kind's Add delegate and reads them back through
 * its View delegate. Expectations are adjusted by the kind's SkipsProtocolOwn and ParentImports
 * flags. The precedence test records the expected winner of every clashing ID and checks it by
 * reference, so a view that keeps a losing element under the same ID fails.
 */
using System.Collections.Generic;
using System.Linq;
using Vector.ODXStudio.ODXLinkTargetViews;
using Vector.ODXToolset.ODX201Model;
using Xunit;

namespace ODXLinkTargetViews.Tests
{
    /// <summary>
    /// The inheritance rules that every layer view rests on, checked for each of them.
    /// </summary>
    public class LayerViewRuleTests
    {
        [Theory]
        [MemberData(nameof(Kind.Names), MemberType = typeof(Kind))]
        public void FirstEntryPerIdFollowsThePrecedenceOrder(string name)
        {
            Kind kind = Kind.All[name];
            var doc = new Doc();
            var winners = new Dictionary<string, object>();
            // Gives the winner and every loser one element each under a shared ID made unique per
            // viewed layer (own on EV1 becomes own-EV1). The winner's element is recorded under
            // own-EV1@EV1 for the final check.
            void Clash(string id, VDiagLayer viewed, VDiagLayer winner, params VDiagLayer[] losers)
            {
                id += "-" + viewed.GetId();
                winners[id + "@" + viewed.GetId()] = kind.Add(winner, id);
                foreach (VDiagLayer loser in losers)
                {
                    kind.Add(loser, id);
                }
            }

            // own entry over a parent's
            Clash("own", doc.Ev1, doc.Ev1, doc.Bv);
            Clash("own", doc.Bv, doc.Bv, doc.Fg);
            Clash("own", doc.Fg, doc.Fg, doc.Pr);
            // protocol, functional group or base variant parent over the shared-data parent listed before it
            Clash("parent", doc.Bv, doc.Fg, doc.Esd);
            Clash("parent", doc.Ev1, doc.Bv, doc.Esd);
            // a shared-data parent's entry over an import's, with a shared-data parent of each layer's own;
            // where parents are built with their imports, those come in with the parent, before it
            foreach (VHierarchyElement layer in new VHierarchyElement[] { doc.Pr, doc.Fg, doc.Bv, doc.Ev1 }.Where(l => !kind.ParentImports || l is VProtocol))
            {
                // Each new layer SD-<id> becomes an extra parent ref after the layer's existing
                // ones. It competes with LIB, which every hierarchy layer in Doc imports.
                VEcuSharedData shared = doc.Layer(new VEcuSharedData("SD-" + layer.GetId(), "SD"));
                layer.ParentRefCollection().Add(new VEcuSharedDataRef(shared.GetId()));
                Clash("import", layer, shared, doc.Lib);
            }
            // the base variant's entry over a sibling ECU variant's
            Clash("sibling", doc.Ev1, doc.Bv, doc.Ev2);
            // These views leave PR's own entries out, so a clash that PR should win would not be
            // visible.
            if (!kind.SkipsProtocolOwn)
            {
                Clash("own", doc.Pr, doc.Pr, doc.Esd);
                Clash("parent", doc.Fg, doc.Pr, doc.Esd);
            }

            // Checked only once every clash is in place, so each winner must hold against all
            // entries added by the other clashes too.
            foreach (KeyValuePair<string, object> winner in winners)
            {
                // A key holds exactly one @: part 0 is the entry ID and part 1 is the viewed
                // layer, which is always PR, FG, BV or EV1.
                string[] idAndLayer = winner.Key.Split('@');
                VDiagLayer viewed = doc.Layers.First(l => l.GetId() == idAndLayer[1]);
                // Assert.Same demands the winner's own object, not merely an entry under the same
                // ID.
                Assert.Same(winner.Value, kind.View(viewed)[idAndLayer[0]]);
            }
        }

        [Theory]
        [MemberData(nameof(Kind.Names), MemberType = typeof(Kind))]
        public void ParentImportsReachTheChildOnlyWhereParentsAreBuiltWithImports(string name)
        {
            Kind kind = Kind.All[name];
            var doc = new Doc();
            VEcuSharedData lib2 = doc.Layer(new VEcuSharedData("LIB2", "LIB2"));
            kind.Add(lib2, "imported");
            // Only PR imports LIB2; the child layers can reach it only through PR.
            doc.Pr.EcuSharedDataLinkCollection().Add(new VEcuSharedDataLink("LIB2"));

            Assert.True(kind.View(doc.Pr).ContainsKey("imported"));
            foreach (VDiagLayer child in new VDiagLayer[] { doc.Fg, doc.Bv, doc.Ev1 })
            {
                // Kinds without ParentImports must not show LIB2 in FG, BV or EV1.
                Assert.Equal(kind.ParentImports, kind.View(child).ContainsKey("imported"));
            }
        }

        [Theory]
        [MemberData(nameof(Kind.Names), MemberType = typeof(Kind))]
        public void UnresolvedParentRefsAndImportLinksAddNothing(string name)
        {
            Kind kind = Kind.All[name];
            var doc = new Doc();
            // New layers whose parent refs and import link all name a missing ID. They also lack
            // the LIB import, so only their own entry may appear.
            var layers = new VHierarchyElement[]
            {
                doc.Layer(new VProtocol("PR9", "PR9"), new VEcuSharedDataRef("NONE")),
                doc.Layer(new VFunctionalGroup("FG9", "FG9"), new VProtocolRef("NONE"), new VEcuSharedDataRef("NONE")),
                doc.Layer(new VBaseVariant("BV9", "BV9"), new VProtocolRef("NONE"), new VFunctionalGroupRef("NONE"), new VEcuSharedDataRef("NONE")),
                doc.Layer(new VEcuVariant("EV9", "EV9"), new VBaseVariantRef("NONE"), new VEcuSharedDataRef("NONE")),
            };
            foreach (VHierarchyElement layer in layers)
            {
                layer.EcuSharedDataLinkCollection().Add(new VEcuSharedDataLink("NONE"));
                kind.Add(layer, layer.GetId());
                // A protocol in a kind that skips protocol entries must show nothing at all.
                string expected = (kind.SkipsProtocolOwn && layer is VProtocol) ? "" : layer.GetId();
                Assert.Equal(expected, Doc.Keys(kind.View(layer)));
            }

            // an ECU variant whose first base-variant ref is unresolved is still EV1's sibling
            kind.Add(doc.Layer(new VEcuVariant("EV8", "EV8"), new VBaseVariantRef("NONE"), new VBaseVariantRef("BV")), "EV8");
            Assert.True(kind.View(doc.Ev1).ContainsKey("EV8"));
        }

        [Fact]
        public void DataPoolLeavesParentImportsAndUnresolvedRefsOut()
        {
            var doc = new Doc();
            doc.Layer(new VEcuSharedData("LIB2", "LIB2"));
            doc.Pr.EcuSharedDataLinkCollection().Add(new VEcuSharedDataLink("LIB2"));
            // BV9 names only missing parents and, below, a missing import.
            VBaseVariant bv9 = doc.Layer(new VBaseVariant("BV9", "BV9"), new VProtocolRef("NONE"), new VFunctionalGroupRef("NONE"), new VEcuSharedDataRef("NONE"));
            bv9.EcuSharedDataLinkCollection().Add(new VEcuSharedDataLink("NONE"));
            var builder = new OpBuildIdrefDiagLayerDataPoolView();

            Assert.NotNull(builder.CreateIdrefDiagLayerDataPoolView(doc.Pr).Find("LIB2"));
            // FG's data pool leaves out what its parent PR imports.
            Assert.Null(builder.CreateIdrefDiagLayerDataPoolView(doc.Fg).Find("LIB2"));
            // BV9's pool holds only BV9 itself.
            Assert.Equal(1, builder.CreateIdrefDiagLayerDataPoolView(bv9).Count());
        }

        [Fact]
        public void BuildersGiveNullForAnElementThatIsNotALayer()
        {
            var doc = new Doc();
            VOdxElement dop = Doc.Dop(doc.Bv, new VDataObjectProp("DOP", "DOP"));
            VOdxElement spec = new VComparamSpec("CS", "CS");

            // A DOP is not a layer, so each layer-based builder returns null instead of a view.
            Assert.Null(new OpBuildIdrefDiagLayerDataPoolView().CreateIdrefDiagLayerDataPoolView(dop));
            Assert.Null(new OpBuildIdrefDopBaseView().CreateIdrefDopBaseView(dop));
            Assert.Null(new OpBuildIdrefDtcDopView().CreateIdrefDtcDopView(dop));
            Assert.Null(new OpBuildIdrefEnvDataDescView().CreateEnvDataDescView(dop));
            Assert.Null(new OpBuildIdrefTableView().CreateTableView(dop));
            Assert.Null(new OpBuildIdrefFunctClassView().CreateIdrefFunctClassView(dop));
            Assert.Null(new OpBuildIdrefRequestView().CreateIdrefRequestView(dop));
            Assert.Null(new OpBuildIdrefPosResponseView().CreateIdrefPosResponseView(dop));
            Assert.Null(new OpBuildIdrefNegResponseView().CreateIdrefNegResponseView(dop));
            // The DiagComm builder rejects a comparam spec, while the DOP, unit and
            // physical-dimension builders below accept one.
            Assert.Null(new OpBuildIdrefDiagCommView().CreateIdrefDiagCommView(spec));
            Assert.Null(new OpBuildIdrefDataObjectPropView().CreateIdrefDataObjectPropView(dop));
            Assert.Null(new OpBuildIdrefUnitView().CreateIdrefUnitView(dop));
            Assert.Null(new OpBuildIdrefPhysicalDimensionView().CreateIdrefPhysicalDimensionView(dop));
            Assert.NotNull(new OpBuildIdrefDataObjectPropView().CreateIdrefDataObjectPropView(spec));
            Assert.NotNull(new OpBuildIdrefUnitView().CreateIdrefUnitView(spec));
            Assert.NotNull(new OpBuildIdrefPhysicalDimensionView().CreateIdrefPhysicalDimensionView(spec));
            // The comparam view is null for the shared-data layer ESD, even though ESD is a layer.
            Assert.Null(new OpBuildValidComparamsAndRefsView().CreateComparamsAndRefsView(doc.Esd));
        }

        [Fact]
        public void SdgCaptionsComeFromTheLayerPoolElseTheCategoryElseNone()
        {
            var doc = new Doc();
            foreach (VDiagLayer layer in doc.Layers)
            {
                // Here the captions hang on the layers themselves; the spec, its DOP and a logical
                // link get one each below.
                JobTests.Caption(layer, layer.GetId() + ".c");
            }
            var spec = new VComparamSpec("CS", "CS");
            doc.Odx.ComparamSpecCollection().Add(spec);
            var specDop = new VDataObjectProp("CS.dop", "D");
            spec.DataObjectPropCollection().Add(specDop);
            JobTests.Caption(specDop, "CS.dop.c");
            JobTests.Caption(spec, "CS.c");
            var link = new VLogicalLink("LL", "LL");
            doc.Odx.LogicalLinkCollection().Add(link);
            JobTests.Caption(link, "LL.c");
            var builder = new OpBuildIdrefSdgCaptionView();

            // A layer's new, caption-less DOP takes the captions of that layer's data pool: PR,
            // ESD and LIB.
            Assert.Equal("ESD.c,LIB.c,PR.c", Doc.Keys(Doc.Map(builder.CreateSdgCaptionView(Doc.Dop(doc.Pr, new VDataObjectProp("PR.dop", "D"))).GetEnumerator())));
            // A spec DOP has no layer pool, so the captions of its comparam spec and of everything
            // inside that spec are used.
            Assert.Equal("CS.c,CS.dop.c", Doc.Keys(Doc.Map(builder.CreateSdgCaptionView(specDop).GetEnumerator())));
            Assert.Equal("CS.dop.c", Doc.Keys(Doc.Map(builder.CreateSdgCaptionViewLocal(specDop).GetEnumerator())));
            // A logical link lies in neither a layer nor a comparam spec, so no view is built.
            Assert.Null(builder.CreateSdgCaptionView(link));
        }
    }
}

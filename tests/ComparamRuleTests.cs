/*
 * Unit tests of the two comparam view builders: OpBuildValidComparamsAndRefsView, given a layer
 * and optionally a diag service, and OpBuildValidComparamsAndLinkRefsView, given a logical link
 * and a flag. Each test starts from a fresh ComparamDoc, adds layers, services or links, builds a
 * view and checks which comparam is paired with which ref. GetValue is expected to return the ref
 * that sets a comparam. Contains with null asserts a comparam that is listed but set by no ref,
 * and an empty view is expected wherever a link's layers do not fit together.
 */
using Vector.ODXStudio.ODXLinkTargetViews;
using Vector.ODXToolset.ODX201Model;
using Xunit;

namespace ODXLinkTargetViews.Tests
{
    /// <summary>
    /// Which comparams are valid for a layer or a logical link, and which ref sets each.
    /// </summary>
    public class ComparamRuleTests
    {
        [Fact]
        public void LayerComparamsTakeServiceRefsThenLayerRefsThenParentsOrSpec()
        {
            var doc = new ComparamDoc();
            var service = new VDiagService("PR.S", "Service");
            doc.Pr.DiagCommProxyCollection().Add(service);
            VComparamRef serviceRef1 = ComparamDoc.Ref(service.ComparamRefCollection(), "CP1");
            var ev = new VEcuVariant("EV", "EV");
            doc.Container.DiagLayerCollection().Add(ev);
            ev.ParentRefCollection().Add(new VBaseVariantRef("BV"));
            VComparamRef evRef3 = ComparamDoc.Ref(ev.ComparamRefCollection(), "CP3");

            // Expects four comparams. CP1 is set by the service's own ref rather than by PrRef1,
            // which sets CP1 when seen from the ECU variant below, and CP2 is listed with no ref.
            ValidComparamsAndRefsView protocol = new OpBuildValidComparamsAndRefsView(service).CreateComparamsAndRefsView(doc.Pr);
            Assert.Equal(4, protocol.Count());
            Assert.Same(serviceRef1, protocol.GetValue(doc.Cp[1]));
            Assert.True(protocol.Contains(doc.Cp[2], null));

            // Built without a service, the EV view takes each comparam from the level that sets
            // it: CP3 from EV itself, CP2 from BvRef2 and CP1 from PrRef1.
            ValidComparamsAndRefsView ecuVariant = new OpBuildValidComparamsAndRefsView().CreateComparamsAndRefsView(ev);
            Assert.Same(evRef3, ecuVariant.GetValue(doc.Cp[3]));
            Assert.Same(doc.BvRef2, ecuVariant.GetValue(doc.Cp[2]));
            Assert.Same(doc.PrRef1, ecuVariant.GetValue(doc.Cp[1]));
        }

        [Fact]
        public void FunctionalGroupRefsReachOnlyTheFunctionalGroup()
        {
            var doc = new ComparamDoc();
            var builder = new OpBuildValidComparamsAndRefsView();

            // FgRef4 sets CP4 in FG's own view, but in BV's view CP4 is listed with no ref, so
            // FG's refs do not reach BV.
            Assert.Same(doc.FgRef4, builder.CreateComparamsAndRefsView(doc.Fg).GetValue(doc.Cp[4]));
            ValidComparamsAndRefsView baseVariant = builder.CreateComparamsAndRefsView(doc.Bv);
            Assert.True(baseVariant.Contains(doc.Cp[4], null));
        }

        [Fact]
        public void SameNamedServicesInTheDataPoolAddTheirRefs()
        {
            var doc = new ComparamDoc();
            var service = new VDiagService("BV.Read", "Read");
            doc.Bv.DiagCommProxyCollection().Add(service);
            var inherited = new VDiagService("PR.Read", "Read");
            var other = new VDiagService("PR.Write", "Write");
            doc.Pr.DiagCommProxyCollection().Add(inherited);
            doc.Pr.DiagCommProxyCollection().Add(other);
            VComparamRef inheritedRef3 = ComparamDoc.Ref(inherited.ComparamRefCollection(), "CP3");
            ComparamDoc.Ref(other.ComparamRefCollection(), "CP4");

            // The BV service is named Read, and PR's service with that short name but another ID
            // sets CP3. CP4, set only by PR's Write service, stays without a ref, so services are
            // matched by short name.
            ValidComparamsAndRefsView view = new OpBuildValidComparamsAndRefsView(service).CreateComparamsAndRefsView(doc.Bv);

            Assert.Same(inheritedRef3, view.GetValue(doc.Cp[3]));
            Assert.True(view.Contains(doc.Cp[4], null));

            // seen from an ECU variant, the base variant's pool comes before a sibling's service
            var ev = new VEcuVariant("EV", "EV");
            var ev2 = new VEcuVariant("EV2", "EV2");
            var evService = new VDiagService("EV.Read", "Read");
            var siblingService = new VDiagService("EV2.Read", "Read");
            foreach (VEcuVariant variant in new[] { ev, ev2 })
            {
                doc.Container.DiagLayerCollection().Add(variant);
                variant.ParentRefCollection().Add(new VBaseVariantRef("BV"));
            }
            ev.DiagCommProxyCollection().Add(evService);
            ev2.DiagCommProxyCollection().Add(siblingService);
            // The sibling's ref gives CP3 a second candidate, and the assertion checks that EV's
            // view still pairs CP3 with inheritedRef3.
            ComparamDoc.Ref(siblingService.ComparamRefCollection(), "CP3");
            Assert.Same(inheritedRef3, new OpBuildValidComparamsAndRefsView(evService).CreateComparamsAndRefsView(ev).GetValue(doc.Cp[3]));
        }

        [Fact]
        public void LogicalLinkNeedsAProtocolInThePoolOfItsOtherLayer()
        {
            var doc = new ComparamDoc();
            // PR2 is a second protocol: pairing it with FG or with BV gives empty views below,
            // while PR with FG gives a full one.
            doc.Container.DiagLayerCollection().Add(new VProtocol("PR2", "PR2"));
            var builder = new OpBuildValidComparamsAndLinkRefsView();

            VLinkComparamRef linkRef = doc.Link("PR only", "PR", null, null, "CP2");
            // Passing false leaves any physical vehicle link out; the last test covers true.
            ValidComparamsAndLinkRefsView protocol = builder.CreateComparamsAndLinkRefsView(doc.LastLink, false);
            // With only a protocol, CP2 takes the link's own ref, CP1 takes PrRef1, and CP4 is
            // listed but unset.
            Assert.Same(linkRef, protocol.GetValue(doc.Cp[2]));
            Assert.Same(doc.PrRef1, protocol.GetValue(doc.Cp[1]));
            Assert.True(protocol.Contains(doc.Cp[4], null));

            doc.Link("PR+FG", "PR", "FG", null, "CP2");
            // Adding FG lets FgRef4 set CP4, which stayed unset with PR alone.
            Assert.Same(doc.FgRef4, builder.CreateComparamsAndLinkRefsView(doc.LastLink, false).GetValue(doc.Cp[4]));

            doc.Link("PR2+FG", "PR2", "FG", null, "CP2");
            // Each of these views must be empty: PR2 with FG, PR2 with BV, PR with both FG and BV
            // at once, and a protocol ID that resolves to no layer.
            Assert.Equal(0, builder.CreateComparamsAndLinkRefsView(doc.LastLink, false).Count());
            doc.Link("PR2+BV", "PR2", null, "BV", "CP2");
            Assert.Equal(0, builder.CreateComparamsAndLinkRefsView(doc.LastLink, false).Count());
            doc.Link("PR+FG+BV", "PR", "FG", "BV", "CP2");
            Assert.Equal(0, builder.CreateComparamsAndLinkRefsView(doc.LastLink, false).Count());
            doc.Link("unresolved PR", "NONE", null, null, "CP2");
            Assert.Equal(0, builder.CreateComparamsAndLinkRefsView(doc.LastLink, false).Count());
        }

        [Fact]
        public void LogicalLinkToABaseVariantAloneNeedsExactlyOneProtocolInItsPool()
        {
            var doc = new ComparamDoc();
            var builder = new OpBuildValidComparamsAndLinkRefsView();

            // With only a base variant, the view holds four comparams: CP3 from the link's own ref
            // and CP2 from BvRef2.
            VLinkComparamRef linkRef = doc.Link("BV only", null, null, "BV", "CP3");
            ValidComparamsAndLinkRefsView view = builder.CreateComparamsAndLinkRefsView(doc.LastLink, false);
            Assert.Equal(4, view.Count());
            Assert.Same(linkRef, view.GetValue(doc.Cp[3]));
            Assert.Same(doc.BvRef2, view.GetValue(doc.Cp[2]));

            doc.Container.DiagLayerCollection().Add(new VProtocol("PR2", "PR2"));
            // Giving BV a second protocol parent means its pool no longer holds exactly one
            // protocol, and the view comes out empty.
            doc.Bv.ParentRefCollection().Add(new VProtocolRef("PR2"));
            Assert.Equal(0, builder.CreateComparamsAndLinkRefsView(doc.LastLink, false).Count());
        }

        [Fact]
        public void PhysicalVehicleLinkRefsReplaceTheLogicalLinksWhenItResolves()
        {
            var doc = new ComparamDoc();
            var physicalLink = new VPhysicalVehicleLink("PVL", "PVL");
            doc.Odx.PhysicalVehicleLinkCollection().Add(physicalLink);
            // PVL's ref sets CP4 directly on the physical link.
            var physicalRef = new VLinkComparamRef("CP4");
            physicalLink.LinkComparamRefCollection().Add(physicalRef);
            var builder = new OpBuildValidComparamsAndLinkRefsView();

            VLinkComparamRef logicalRef = doc.Link("LL", "PR", null, null, "CP3");
            doc.LastLink.SetPhysicalVehicleLinkRef(new VPhysicalVehicleLinkRef("PVL"));
            // With true and a physical link that resolves, its refs are used and the logical
            // link's own CP3 ref is not; with false the logical ref is back.
            ValidComparamsAndLinkRefsView view = builder.CreateComparamsAndLinkRefsView(doc.LastLink, true);
            Assert.Same(physicalRef, view.GetValue(doc.Cp[4]));
            Assert.False(view.Contains(doc.Cp[3], logicalRef));
            Assert.True(builder.CreateComparamsAndLinkRefsView(doc.LastLink, false).Contains(doc.Cp[3], logicalRef));

            // A physical link ref that resolves to nothing empties the view when true is passed,
            // instead of falling back to the logical link's refs.
            doc.LastLink.SetPhysicalVehicleLinkRef(new VPhysicalVehicleLinkRef("NONE"));
            Assert.Equal(0, builder.CreateComparamsAndLinkRefsView(doc.LastLink, true).Count());
        }
    }
}

// Stand-in for the ODX 2.0.1 model that the program using this library hands it: comparam specs,
// comparams and their refs, logical and physical vehicle links.
namespace Vector.ODXToolset.ODX201Model
{
    public class VComparamSpec : VOdxCategory
    {
        private readonly VOdxCollection<VComparam> mComparams;
        private readonly VDataObjectPropCollection mDataObjectProps;
        private VUnitSpec mUnitSpec;

        public VComparamSpec(string iId, string iShortName) : base(iId, iShortName)
        {
            mComparams = new VOdxCollection<VComparam> { Owner = this };
            mDataObjectProps = new VDataObjectPropCollection { Owner = this };
        }

        public bool HasComparamCollection() => mComparams.HasItems;

        public VOdxCollection<VComparam> ComparamCollection() => mComparams;

        public bool HasDataObjectPropCollection() => mDataObjectProps.HasItems;

        public VDataObjectPropCollection DataObjectPropCollection() => mDataObjectProps;

        public bool HasUnitSpec() => mUnitSpec != null;

        public VUnitSpec GetUnitSpec() => mUnitSpec;

        public void SetUnitSpec(VUnitSpec iUnitSpec) => mUnitSpec = Child(mUnitSpec, iUnitSpec);
    }

    public class VComparamSpecLink : VOdxlink
    {
        public VComparamSpecLink(string iIdRef) : base(iIdRef) { }

        public bool HasComparamSpec() => GetComparamSpec() != null;

        public VComparamSpec GetComparamSpec() => Target<VComparamSpec>();
    }

    public class VComparam : VOdxElement
    {
        public VComparam(string iId, string iShortName) : base(iId, iShortName) { }
    }

    public class VComparamRef : VOdxlink
    {
        public VComparamRef(string iIdRef) : base(iIdRef) { }

        public bool HasComparam() => GetComparam() != null;

        public VComparam GetComparam() => Target<VComparam>();
    }

    public class VLinkComparamRef : VOdxlink
    {
        public VLinkComparamRef(string iIdRef) : base(iIdRef) { }

        public bool HasComparam() => GetComparam() != null;

        public VComparam GetComparam() => Target<VComparam>();
    }

    public class VLogicalLink : VOdxElement
    {
        private readonly VLinkComparamRefCollection mLinkComparamRefs;
        private VProtocolRef mProtocolRef;
        private VFunctionalGroupRef mFunctionalGroupRef;
        private VBaseVariantRef mBaseVariantRef;
        private VPhysicalVehicleLinkRef mPhysicalVehicleLinkRef;

        public VLogicalLink(string iId, string iShortName) : base(iId, iShortName)
        {
            mLinkComparamRefs = new VLinkComparamRefCollection { Owner = this };
        }

        public bool HasProtocolRef() => mProtocolRef != null;

        public VProtocolRef GetProtocolRef() => mProtocolRef;

        public void SetProtocolRef(VProtocolRef iRef) => mProtocolRef = Child(mProtocolRef, iRef);

        public bool HasFunctionalGroupRef() => mFunctionalGroupRef != null;

        public VFunctionalGroupRef GetFunctionalGroupRef() => mFunctionalGroupRef;

        public void SetFunctionalGroupRef(VFunctionalGroupRef iRef) => mFunctionalGroupRef = Child(mFunctionalGroupRef, iRef);

        public bool HasBaseVariantRef() => mBaseVariantRef != null;

        public VBaseVariantRef GetBaseVariantRef() => mBaseVariantRef;

        public void SetBaseVariantRef(VBaseVariantRef iRef) => mBaseVariantRef = Child(mBaseVariantRef, iRef);

        public bool HasPhysicalVehicleLinkRef() => mPhysicalVehicleLinkRef != null;

        public VPhysicalVehicleLinkRef GetPhysicalVehicleLinkRef() => mPhysicalVehicleLinkRef;

        public void SetPhysicalVehicleLinkRef(VPhysicalVehicleLinkRef iRef) => mPhysicalVehicleLinkRef = Child(mPhysicalVehicleLinkRef, iRef);

        public VLinkComparamRefCollection LinkComparamRefCollection() => mLinkComparamRefs;
    }

    public class VPhysicalVehicleLink : VOdxElement
    {
        private readonly VLinkComparamRefCollection mLinkComparamRefs;

        public VPhysicalVehicleLink(string iId, string iShortName) : base(iId, iShortName)
        {
            mLinkComparamRefs = new VLinkComparamRefCollection { Owner = this };
        }

        public VLinkComparamRefCollection LinkComparamRefCollection() => mLinkComparamRefs;
    }

    public class VPhysicalVehicleLinkRef : VOdxlink
    {
        public VPhysicalVehicleLinkRef(string iIdRef) : base(iIdRef) { }

        public bool HasPhysicalVehicleLink() => GetPhysicalVehicleLink() != null;

        public VPhysicalVehicleLink GetPhysicalVehicleLink() => Target<VPhysicalVehicleLink>();
    }
}

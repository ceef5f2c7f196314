// Stand-in for the ODX 2.0.1 model that the program using this library hands it: diag layers,
// their visitor and the references between layers.
namespace Vector.ODXToolset.ODX201Model
{
    public abstract class VDiagLayer : VOdxElement
    {
        private readonly VDiagCommProxyCollection mDiagComms;
        private readonly VEcuSharedDataLinkCollection mEcuSharedDataLinks;
        private readonly VOdxCollection<VFunctClass> mFunctClasses;
        private readonly VOdxCollection<VResponse> mResponses;
        private readonly VOdxCollection<VRequest> mRequests;
        private readonly VDiagVariableProxyCollection mDiagVariables;
        private readonly VVariableGroupCollection mVariableGroups;
        private VDiagDataDictionarySpec mDiagDataDictionarySpec;

        protected VDiagLayer(string iId, string iShortName) : base(iId, iShortName)
        {
            mDiagComms = new VDiagCommProxyCollection { Owner = this };
            mEcuSharedDataLinks = new VEcuSharedDataLinkCollection { Owner = this };
            mFunctClasses = new VOdxCollection<VFunctClass> { Owner = this };
            mResponses = new VOdxCollection<VResponse> { Owner = this };
            mRequests = new VOdxCollection<VRequest> { Owner = this };
            mDiagVariables = new VDiagVariableProxyCollection { Owner = this };
            mVariableGroups = new VVariableGroupCollection { Owner = this };
        }

        public abstract void Accept(VDiagLayerVisitor iVisitor);

        public bool HasDiagCommProxyCollection() => mDiagComms.HasItems;

        public VDiagCommProxyCollection DiagCommProxyCollection() => mDiagComms;

        public bool HasEcuSharedDataLinkCollection() => mEcuSharedDataLinks.HasItems;

        public VEcuSharedDataLinkCollection EcuSharedDataLinkCollection() => mEcuSharedDataLinks;

        public bool HasDiagDataDictionarySpec() => mDiagDataDictionarySpec != null;

        public VDiagDataDictionarySpec GetDiagDataDictionarySpec() => mDiagDataDictionarySpec;

        public void SetDiagDataDictionarySpec(VDiagDataDictionarySpec iSpec) => mDiagDataDictionarySpec = Child(mDiagDataDictionarySpec, iSpec);

        public bool HasFunctClassCollection() => mFunctClasses.HasItems;

        public VOdxCollection<VFunctClass> FunctClassCollection() => mFunctClasses;

        public VOdxCollection<VResponse> ResponseCollection() => mResponses;

        public bool HasRequestCollection() => mRequests.HasItems;

        public VOdxCollection<VRequest> RequestCollection() => mRequests;

        public VDiagVariableProxyCollection DiagVariableProxyCollection() => mDiagVariables;

        public VVariableGroupCollection VariableGroupCollection() => mVariableGroups;
    }

    /// <summary>
    /// A layer that takes part in inheritance: it has parent refs and comparam refs.
    /// </summary>
    public abstract class VHierarchyElement : VDiagLayer
    {
        private readonly VParentRefCollection mParentRefs;
        private readonly VComparamRefCollection mComparamRefs;

        protected VHierarchyElement(string iId, string iShortName) : base(iId, iShortName)
        {
            mParentRefs = new VParentRefCollection { Owner = this };
            mComparamRefs = new VComparamRefCollection { Owner = this };
        }

        public bool HasParentRefCollection() => mParentRefs.HasItems;

        public VParentRefCollection ParentRefCollection() => mParentRefs;

        public VComparamRefCollection ComparamRefCollection() => mComparamRefs;
    }

    public class VEcuSharedData : VDiagLayer
    {
        public VEcuSharedData(string iId, string iShortName) : base(iId, iShortName) { }

        public override void Accept(VDiagLayerVisitor iVisitor) => iVisitor.VisitEcuSharedData(this);
    }

    public class VProtocol : VHierarchyElement
    {
        private VComparamSpecLink mComparamSpecRef;

        public VProtocol(string iId, string iShortName) : base(iId, iShortName) { }

        public override void Accept(VDiagLayerVisitor iVisitor) => iVisitor.VisitProtocol(this);

        public bool HasComparamSpecRef() => mComparamSpecRef != null;

        public VComparamSpecLink GetComparamSpecRef() => mComparamSpecRef;

        public void SetComparamSpecRef(VComparamSpecLink iLink) => mComparamSpecRef = Child(mComparamSpecRef, iLink);
    }

    public class VFunctionalGroup : VHierarchyElement
    {
        public VFunctionalGroup(string iId, string iShortName) : base(iId, iShortName) { }

        public override void Accept(VDiagLayerVisitor iVisitor) => iVisitor.VisitFunctionalGroup(this);
    }

    public class VBaseVariant : VHierarchyElement
    {
        public VBaseVariant(string iId, string iShortName) : base(iId, iShortName) { }

        public override void Accept(VDiagLayerVisitor iVisitor) => iVisitor.VisitBaseVariant(this);
    }

    public class VEcuVariant : VHierarchyElement
    {
        public VEcuVariant(string iId, string iShortName) : base(iId, iShortName) { }

        public override void Accept(VDiagLayerVisitor iVisitor) => iVisitor.VisitEcuVariant(this);
    }

    public abstract class VDiagLayerVisitor
    {
        public abstract void VisitEcuSharedData(VEcuSharedData iEcuSharedData);

        public abstract void VisitProtocol(VProtocol iProtocol);

        public abstract void VisitFunctionalGroup(VFunctionalGroup iFunctionalGroup);

        public abstract void VisitBaseVariant(VBaseVariant iBaseVariant);

        public abstract void VisitEcuVariant(VEcuVariant iEcuVariant);
    }

    public abstract class VParentRef : VOdxlink
    {
        protected VParentRef(string iIdRef) : base(iIdRef) { }
    }

    public class VEcuSharedDataRef : VParentRef
    {
        public VEcuSharedDataRef(string iIdRef) : base(iIdRef) { }

        public bool HasEcuSharedData() => GetEcuSharedData() != null;

        public VEcuSharedData GetEcuSharedData() => Target<VEcuSharedData>();
    }

    public class VProtocolRef : VParentRef
    {
        public VProtocolRef(string iIdRef) : base(iIdRef) { }

        public bool HasProtocol() => GetProtocol() != null;

        public VProtocol GetProtocol() => Target<VProtocol>();
    }

    public class VFunctionalGroupRef : VParentRef
    {
        public VFunctionalGroupRef(string iIdRef) : base(iIdRef) { }

        public bool HasFunctionalGroup() => GetFunctionalGroup() != null;

        public VFunctionalGroup GetFunctionalGroup() => Target<VFunctionalGroup>();
    }

    public class VBaseVariantRef : VParentRef
    {
        public VBaseVariantRef(string iIdRef) : base(iIdRef) { }

        public bool HasBaseVariant() => GetBaseVariant() != null;

        public VBaseVariant GetBaseVariant() => Target<VBaseVariant>();
    }

    /// <summary>
    /// An import link from a layer to an ECU shared data layer.
    /// </summary>
    public class VEcuSharedDataLink : VOdxlink
    {
        public VEcuSharedDataLink(string iIdRef) : base(iIdRef) { }

        public bool HasEcuSharedData() => GetEcuSharedData() != null;

        public VEcuSharedData GetEcuSharedData() => Target<VEcuSharedData>();
    }
}

// Stand-in for the ODX 2.0.1 model that the program using this library hands it: diag comms,
// diag variables, functional classes, requests and responses.
namespace Vector.ODXToolset.ODX201Model
{
    public interface IDiagCommProxy
    {
        bool IsDiagService();

        bool IsSingleEcuJob();

        VDiagService GetAsDiagService();
    }

    public abstract class VDiagComm : VOdxElement, IDiagCommProxy
    {
        protected VDiagComm(string iId, string iShortName) : base(iId, iShortName) { }

        public bool IsDiagService() => this is VDiagService;

        public bool IsSingleEcuJob() => this is VSingleEcuJob;

        public VDiagService GetAsDiagService() => this as VDiagService;
    }

    public class VDiagService : VDiagComm
    {
        private readonly VComparamRefCollection mComparamRefs;

        public VDiagService(string iId, string iShortName) : base(iId, iShortName)
        {
            mComparamRefs = new VComparamRefCollection { Owner = this };
        }

        public VComparamRefCollection ComparamRefCollection() => mComparamRefs;
    }

    public class VSingleEcuJob : VDiagComm
    {
        public VSingleEcuJob(string iId, string iShortName) : base(iId, iShortName) { }
    }

    public interface IDiagVariableProxy
    {
        bool IsDiagVariable();
    }

    public class VDiagVariable : VOdxElement, IDiagVariableProxy
    {
        public VDiagVariable(string iId, string iShortName) : base(iId, iShortName) { }

        public bool IsDiagVariable() => true;
    }

    public class VVariableGroup : VOdxElement
    {
        public VVariableGroup(string iId, string iShortName) : base(iId, iShortName) { }
    }

    public class VFunctClass : VOdxElement
    {
        public VFunctClass(string iId, string iShortName) : base(iId, iShortName) { }
    }

    public class VRequest : VOdxElement
    {
        public VRequest(string iId, string iShortName) : base(iId, iShortName) { }
    }

    public abstract class VResponse : VOdxElement
    {
        protected VResponse(string iId, string iShortName) : base(iId, iShortName) { }
    }

    public class VPosResponse : VResponse
    {
        public VPosResponse(string iId, string iShortName) : base(iId, iShortName) { }
    }

    public class VNegResponse : VResponse
    {
        public VNegResponse(string iId, string iShortName) : base(iId, iShortName) { }
    }
}

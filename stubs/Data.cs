// Stand-in for the ODX 2.0.1 model that the program using this library hands it: the data
// dictionary of a layer, its DOPs and their visitor, tables, units and physical dimensions.
namespace Vector.ODXToolset.ODX201Model
{
    public class VDiagDataDictionarySpec : VOdxElement
    {
        private readonly VDopBaseCollection mDops;
        private readonly VTableCollection mTables;
        private VUnitSpec mUnitSpec;

        public VDiagDataDictionarySpec() : base(null, null)
        {
            mDops = new VDopBaseCollection { Owner = this };
            mTables = new VTableCollection { Owner = this };
        }

        public VDopBaseCollection DopBaseCollection() => mDops;

        public VTableCollection TableCollection() => mTables;

        public bool HasUnitSpec() => mUnitSpec != null;

        public VUnitSpec GetUnitSpec() => mUnitSpec;

        public void SetUnitSpec(VUnitSpec iUnitSpec) => mUnitSpec = Child(mUnitSpec, iUnitSpec);
    }

    public class VUnitSpec : VOdxElement
    {
        private readonly VUnitCollection mUnits;
        private readonly VPhysicalDimensionCollection mPhysicalDimensions;

        public VUnitSpec() : base(null, null)
        {
            mUnits = new VUnitCollection { Owner = this };
            mPhysicalDimensions = new VPhysicalDimensionCollection { Owner = this };
        }

        public bool HasUnitCollection() => mUnits.HasItems;

        public VUnitCollection UnitCollection() => mUnits;

        public bool HasPhysicalDimensionCollection() => mPhysicalDimensions.HasItems;

        public VPhysicalDimensionCollection PhysicalDimensionCollection() => mPhysicalDimensions;
    }

    public class VUnit : VOdxElement
    {
        public VUnit(string iId, string iShortName) : base(iId, iShortName) { }
    }

    public class VPhysicalDimension : VOdxElement
    {
        public VPhysicalDimension(string iId, string iShortName) : base(iId, iShortName) { }
    }

    public interface IRowWrapper
    {
        bool IsTableRow();

        VTableRow GetAsTableRow();
    }

    public class VTable : VOdxElement
    {
        private readonly VOdxCollection<IRowWrapper> mRows;

        public VTable(string iId, string iShortName) : base(iId, iShortName)
        {
            mRows = new VOdxCollection<IRowWrapper> { Owner = this };
        }

        public VOdxCollection<IRowWrapper> RowWrapperCollection() => mRows;
    }

    public class VTableRow : VOdxElement, IRowWrapper
    {
        public VTableRow(string iId, string iShortName) : base(iId, iShortName) { }

        public bool IsTableRow() => true;

        public VTableRow GetAsTableRow() => this;
    }

    public abstract class VDopBase : VOdxElement
    {
        protected VDopBase(string iId, string iShortName) : base(iId, iShortName) { }

        public abstract void Accept(VDopBaseVisitor iVisitor);
    }

    public class VDataObjectProp : VDopBase
    {
        public VDataObjectProp(string iId, string iShortName) : base(iId, iShortName) { }

        public override void Accept(VDopBaseVisitor iVisitor) => iVisitor.VisitDataObjectProp(this);
    }

    public class VDtcDop : VDopBase
    {
        public VDtcDop(string iId, string iShortName) : base(iId, iShortName) { }

        public override void Accept(VDopBaseVisitor iVisitor) => iVisitor.VisitDtcDop(this);
    }

    public class VEnvDataDesc : VDopBase
    {
        public VEnvDataDesc(string iId, string iShortName) : base(iId, iShortName) { }

        public override void Accept(VDopBaseVisitor iVisitor) => iVisitor.VisitEnvDataDesc(this);
    }

    public class VStaticField : VDopBase
    {
        public VStaticField(string iId, string iShortName) : base(iId, iShortName) { }

        public override void Accept(VDopBaseVisitor iVisitor) => iVisitor.VisitStaticField(this);
    }

    public class VDynamicLengthField : VDopBase
    {
        public VDynamicLengthField(string iId, string iShortName) : base(iId, iShortName) { }

        public override void Accept(VDopBaseVisitor iVisitor) => iVisitor.VisitDynamicLengthField(this);
    }

    public class VDynamicEndmarkerField : VDopBase
    {
        public VDynamicEndmarkerField(string iId, string iShortName) : base(iId, iShortName) { }

        public override void Accept(VDopBaseVisitor iVisitor) => iVisitor.VisitDynamicEndmarkerField(this);
    }

    public class VEndOfPduField : VDopBase
    {
        public VEndOfPduField(string iId, string iShortName) : base(iId, iShortName) { }

        public override void Accept(VDopBaseVisitor iVisitor) => iVisitor.VisitEndOfPduField(this);
    }

    public class VMux : VDopBase
    {
        public VMux(string iId, string iShortName) : base(iId, iShortName) { }

        public override void Accept(VDopBaseVisitor iVisitor) => iVisitor.VisitMux(this);
    }

    public abstract class VBasicStructure : VDopBase
    {
        protected VBasicStructure(string iId, string iShortName) : base(iId, iShortName) { }
    }

    public class VStructure : VBasicStructure
    {
        public VStructure(string iId, string iShortName) : base(iId, iShortName) { }

        public override void Accept(VDopBaseVisitor iVisitor) => iVisitor.VisitStructure(this);
    }

    public class VEnvData : VBasicStructure
    {
        public VEnvData(string iId, string iShortName) : base(iId, iShortName) { }

        public override void Accept(VDopBaseVisitor iVisitor) => iVisitor.VisitEnvData(this);
    }

    public abstract class VDopBaseVisitor
    {
        public abstract void VisitDataObjectProp(VDataObjectProp visited);

        public abstract void VisitDtcDop(VDtcDop visited);

        public abstract void VisitEnvDataDesc(VEnvDataDesc visited);

        public abstract void VisitStaticField(VStaticField visited);

        public abstract void VisitDynamicLengthField(VDynamicLengthField visited);

        public abstract void VisitDynamicEndmarkerField(VDynamicEndmarkerField visited);

        public abstract void VisitEndOfPduField(VEndOfPduField visited);

        public abstract void VisitMux(VMux visited);

        public abstract void VisitStructure(VStructure visited);

        public abstract void VisitEnvData(VEnvData visited);
    }
}

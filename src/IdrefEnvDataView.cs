/*
 * Builds an ID-keyed dictionary of the environment data elements visible from one diagnostic
 * layer. A constructor starts with the DOPs in the layer's own data dictionary. It then creates a
 * temporary view for each parent found through parent refs and copies its entries in. Optionally
 * it ends with the DOPs of linked ECU shared data. Because Add ignores an ID that is already
 * stored, this sequence sets precedence: own entries beat parents, and parents beat imports.
 */
using System;
using System.Collections.Generic;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODXStudio.ODXLinkTargetViews
{
  [Serializable]
  public class IdrefEnvDataView : VDopBaseVisitor
  {
    #region Constructors / Destructors

    /// <summary>
    /// Passing true means the layer's ECU shared data links are also collected, after every
    /// inherited entry.
    /// </summary>
    public IdrefEnvDataView(VEcuSharedData iEcuSharedData) : this (iEcuSharedData, true)
    {
    }

    public IdrefEnvDataView(VProtocol iProtocol) : this (iProtocol, true)
    {
    }

    public IdrefEnvDataView(VFunctionalGroup iFunctionalGroup) : this (iFunctionalGroup, true)
    {
    }

    public IdrefEnvDataView(VBaseVariant iBaseVariant) : this (iBaseVariant, true)
    {
    }

    public IdrefEnvDataView(VEcuVariant iEcuVariant) : this (iEcuVariant, true)
    {
    }

    /// <summary>
    /// ECU shared data gets no parent walk, and ImportFromOwn skips this layer type. The result is
    /// only the layer's own entries, whatever the flag says.
    /// </summary>
    public IdrefEnvDataView(VEcuSharedData iEcuSharedData, bool iAddImportObjects)
    {
      mCollection = new Dictionary<string, VEnvData>();
      InheritFromOwn(iEcuSharedData);
      if (iAddImportObjects)
      {
        ImportFromOwn(iEcuSharedData);
      }
    }

    /// <summary>
    /// The protocol's own entries come first, then each ECU shared data parent, then imports. Other
    /// parent ref kinds are ignored.
    /// </summary>
    public IdrefEnvDataView(VProtocol iProtocol, bool iAddImportObjects)
    {
      mCollection = new Dictionary<string, VEnvData>();
      InheritFromOwn(iProtocol);
      if (iProtocol.HasParentRefCollection())
      {
        foreach (VParentRef parentRef in iProtocol.ParentRefCollection())
        {
          VEcuSharedDataRef ecuSharedDataRef = (parentRef as VEcuSharedDataRef);
          if ((ecuSharedDataRef != null) && (ecuSharedDataRef.HasEcuSharedData()))
          {
            InheritFromEcuSharedData(ecuSharedDataRef.GetEcuSharedData());
          }
        }
      }
      if (iAddImportObjects)
      {
        ImportFromOwn(iProtocol);
      }
    }

    /// <summary>
    /// Protocols are taken in a first pass and ECU shared data in a second, so on a duplicate ID a
    /// protocol always beats shared data. If refs are [S, P] and both define "B", P's "B" is stored
    /// and S's is dropped, regardless of list position.
    /// </summary>
    public IdrefEnvDataView(VFunctionalGroup iFunctionalGroup, bool iAddImportObjects)
    {
      mCollection = new Dictionary<string, VEnvData>();
      InheritFromOwn(iFunctionalGroup);
      if (iFunctionalGroup.HasParentRefCollection())
      {
        foreach (VParentRef parentRef in iFunctionalGroup.ParentRefCollection())
        {
          VProtocolRef protocolRef = (parentRef as VProtocolRef);
          if ((protocolRef != null) && (protocolRef.HasProtocol()))
          {
            InheritFromProtocol(protocolRef.GetProtocol());
          }
        }
        foreach (VParentRef parentRef in iFunctionalGroup.ParentRefCollection())
        {
          VEcuSharedDataRef ecuSharedDataRef = (parentRef as VEcuSharedDataRef);
          if ((ecuSharedDataRef != null) && (ecuSharedDataRef.HasEcuSharedData()))
          {
            InheritFromEcuSharedData(ecuSharedDataRef.GetEcuSharedData());
          }
        }
      }
      if (iAddImportObjects)
      {
        ImportFromOwn(iFunctionalGroup);
      }
    }

    /// <summary>
    /// Protocol and functional group refs share the first pass, so between them list order decides
    /// a duplicate ID. ECU shared data follows in the second pass.
    /// </summary>
    public IdrefEnvDataView(VBaseVariant iBaseVariant, bool iAddImportObjects)
    {
      mCollection = new Dictionary<string, VEnvData>();
      InheritFromOwn(iBaseVariant);
      if (iBaseVariant.HasParentRefCollection())
      {
        VParentRefCollection parentRefCollection = iBaseVariant.ParentRefCollection();
        foreach (VParentRef parentRef in parentRefCollection)
        {
          VProtocolRef protocolRef = (parentRef as VProtocolRef);
          if ((protocolRef != null) && (protocolRef.HasProtocol()))
          {
            InheritFromProtocol(protocolRef.GetProtocol());
          }
          VFunctionalGroupRef functionalGroupRef = (parentRef as VFunctionalGroupRef);
          if ((functionalGroupRef != null) && (functionalGroupRef.HasFunctionalGroup()))
          {
            InheritFromFunctionalGroup(functionalGroupRef.GetFunctionalGroup());
          }
        }
        foreach (VParentRef parentRef in parentRefCollection)
        {
          VEcuSharedDataRef ecuSharedDataRef = (parentRef as VEcuSharedDataRef);
          if ((ecuSharedDataRef != null) && (ecuSharedDataRef.HasEcuSharedData()))
          {
            InheritFromEcuSharedData(ecuSharedDataRef.GetEcuSharedData());
          }
        }
      }
      if (iAddImportObjects)
      {
        ImportFromOwn(iBaseVariant);
      }
    }

    /// <summary>
    /// Only base variant refs and ECU shared data refs are used here. The base variant view brings
    /// that variant's own parents with it, so those parents also rank above sibling ECU variants.
    /// </summary>
    public IdrefEnvDataView(VEcuVariant iEcuVariant, bool iAddImportObjects)
    {
      mCollection = new Dictionary<string, VEnvData>();
      InheritFromOwn(iEcuVariant);
      if (iEcuVariant.HasParentRefCollection())
      {
        VParentRefCollection parentRefCollection = iEcuVariant.ParentRefCollection();
        foreach (VParentRef parentRef in parentRefCollection)
        {
          VBaseVariantRef baseVariantRef = (parentRef as VBaseVariantRef);
          if ((baseVariantRef != null) && (baseVariantRef.HasBaseVariant()))
          {
            // The base variant goes in before the siblings. On a duplicate ID, the base variant's
            // entry therefore hides a sibling's entry.
            VBaseVariant baseVariant = baseVariantRef.GetBaseVariant();
            InheritFromBaseVariant(baseVariant);
            InheritFromOtherEcuVariants(baseVariant, iEcuVariant);
          }
        }
        foreach (VParentRef parentRef in parentRefCollection)
        {
          VEcuSharedDataRef ecuSharedDataRef = (parentRef as VEcuSharedDataRef);
          if ((ecuSharedDataRef != null) && (ecuSharedDataRef.HasEcuSharedData()))
          {
            InheritFromEcuSharedData(ecuSharedDataRef.GetEcuSharedData());
          }
        }
      }
      if (iAddImportObjects)
      {
        ImportFromOwn(iEcuVariant);
      }
    }
    #endregion

    #region Import stuff

    /// <summary>
    /// Takes only the linked shared data layers' own dictionary entries, without their parents. It
    /// is the last step, so it can only fill IDs not yet present. It returns without effect when
    /// the layer is ECU shared data.
    /// </summary>
    private void ImportFromOwn(VDiagLayer iDiagLayer)
    {
      if (!(iDiagLayer is VEcuSharedData))
      {
        if (iDiagLayer.HasEcuSharedDataLinkCollection())
        {
          foreach (VEcuSharedDataLink ecuSharedDataLink in iDiagLayer.EcuSharedDataLinkCollection())
          {
            if (ecuSharedDataLink.HasEcuSharedData())
            {
              VEcuSharedData ecuSharedData = ecuSharedDataLink.GetEcuSharedData();
              InheritFromOwn(ecuSharedData);
            }
          }
        }
      }
    }

    /// <summary>
    /// Each DOP calls back into a Visit override below, and only VisitEnvData adds to the
    /// dictionary. Nothing happens if the layer has no data dictionary spec.
    /// </summary>
    private void InheritFromOwn(VDiagLayer iDiagLayer)
    {
      if (iDiagLayer.HasDiagDataDictionarySpec())
      {
        VDiagDataDictionarySpec diagDataDictionarySpec = iDiagLayer.GetDiagDataDictionarySpec();
        VDopBaseCollection dopBases = diagDataDictionarySpec.DopBaseCollection();
        foreach (VDopBase dopBase in dopBases)
        {
          dopBase.Accept(this);
        }
      }
    }

    /// <summary>
    /// Each parent is viewed with imports switched off. The parent's own and inherited entries come
    /// across, but its ECU shared data links do not. Add keeps entries already present here.
    /// </summary>
    private void InheritFromProtocol(VProtocol iProtocol)
    {
      IdrefEnvDataView dopView = new IdrefEnvDataView(iProtocol, false);
      InheritDops(dopView);
    }

    private void InheritFromEcuSharedData(VEcuSharedData iEcuSharedData)
    {
      IdrefEnvDataView dopView = new IdrefEnvDataView(iEcuSharedData, false);
      InheritDops(dopView);
    }

    private void InheritFromFunctionalGroup(VFunctionalGroup iFunctionalGroup)
    {
      IdrefEnvDataView dopView = new IdrefEnvDataView(iFunctionalGroup, false);
      InheritDops(dopView);
    }

    private void InheritFromBaseVariant(VBaseVariant iBaseVariant)
    {
      IdrefEnvDataView dopView = new IdrefEnvDataView(iBaseVariant, false);
      InheritDops(dopView);
    }

    /// <summary>
    /// Covers every layer of every container under the root element. It adds only the own entries
    /// of ECU variants whose base variant, per ViewHelper and compared with ==, is this one, and it
    /// excludes the variant being built. Their parents and imports are not read.
    /// </summary>
    private void InheritFromOtherEcuVariants(VBaseVariant iBaseVariant, VEcuVariant iExceptEcuVariant)
    {
      foreach (VDiagLayerContainer diagLayerContainer in iBaseVariant.GetRootElement().DiagLayerContainerCollection())
      {
        foreach (VDiagLayer diagLayer in diagLayerContainer.DiagLayerCollection())
        {
          VEcuVariant ecuVariant = (diagLayer as VEcuVariant);
          if ((ecuVariant != null) && (ecuVariant != iExceptEcuVariant))
          {
            if (ViewHelper.GetBaseVariantForEcuVariant(ecuVariant) == iBaseVariant)
            {
              InheritFromOwn(ecuVariant);
            }
          }
        }
      }
    }

    private void InheritDops(IdrefEnvDataView iEnvDataView)
    {
      foreach (KeyValuePair<String, VEnvData> keyValue in iEnvDataView)
      {
        Add(keyValue.Value);
      }
    }
    #endregion

    #region Add method

    /// <summary>
    /// A null ID is never stored, and an ID already present is left unchanged. If the own layer
    /// adds "B" and a functional group later offers "B", the own layer's element stays.
    /// </summary>
    public void Add(VEnvData iElementToAdd)
    {
      String id = iElementToAdd.GetId();
      if ((id != null) && (!mCollection.ContainsKey(id)))
      {
        mCollection.Add(id, iElementToAdd);
      }
    }
    #endregion

    #region Remove methods

    /// <summary>
    /// Works by ID alone, so the stored element with that ID is removed even when it is not the
    /// instance passed. A null or absent ID has no effect.
    /// </summary>
    public void Remove(VEnvData iElementToRemove)
    {
      String id = iElementToRemove.GetId();
      if (id != null)
      {
        mCollection.Remove(id);
      }
    }
    #endregion

    #region Count methods

    public int Count()
    {
      return mCollection.Count;
    }
    #endregion

    #region Clear methods

    public void Clear()
    {
      mCollection.Clear();
    }
    #endregion

    #region Find methods

    /// <summary>
    /// Yields null for a null ID as well as for an ID not held.
    /// </summary>
    public VEnvData Find(String iId)
    {
      if (iId != null)
      {
        if (mCollection.ContainsKey(iId))
        {
          return mCollection[iId];
        }
      }
      return null;
    }
    #endregion

    #region GetEnumerator methods

    /// <summary>
    /// Lets foreach on this type walk the dictionary.
    /// </summary>
    public IEnumerator<KeyValuePair<String, VEnvData>> GetEnumerator()
    {
      return mCollection.GetEnumerator();
    }
    #endregion

    #region IDopBaseVisitor methods

    /// <summary>
    /// This is the only override that adds; environment data descriptions and the other DOP kinds
    /// below are ignored.
    /// </summary>
    public override void VisitEnvData(VEnvData visited)
    {
      Add(visited);
    }

    public override void VisitStructure(VStructure visited)
    {
    }

    public override void VisitEnvDataDesc(VEnvDataDesc visited)
    {
    }

    public override void VisitStaticField(VStaticField visited)
    {
    }

    public override void VisitDynamicLengthField(VDynamicLengthField visited)
    {
    }

    public override void VisitDynamicEndmarkerField(VDynamicEndmarkerField visited)
    {
    }

    public override void VisitEndOfPduField(VEndOfPduField visited)
    {
    }

    public override void VisitMux(VMux visited)
    {
    }

    public override void VisitDataObjectProp(VDataObjectProp visited)
    {
    }

    public override void VisitDtcDop(VDtcDop visited)
    {
    }
    #endregion

    #region Members
    /// <summary>
    /// Maps ID to element. It never holds a null key, and Add never overwrites an entry; only
    /// Remove or Clear take entries out.
    /// </summary>
    private readonly Dictionary<String, VEnvData> mCollection;
    #endregion
  }
}

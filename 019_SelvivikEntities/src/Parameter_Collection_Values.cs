/*
 * Holds the editable state of one report parameter for several prompt backends, along with the
 * option lists that its type pickers bind to. String properties read back as empty rather than
 * null. Option collections are created on first read, and most fill themselves from an enum in
 * their constructor. Each selected-type setter swaps the value it is given for the matching entry
 * in its own collection, or for the first entry when given null. The item classes report changes
 * through the base class's OnPropertyChanged. The collection classes add copy constructors and an
 * Add overload that appends a whole collection.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Selvivik.Common.Helper;

namespace Selvivik.Entities
{
/// <summary>
/// Plain holder with no base class, so changing its own properties raises no change notification;
/// only the item objects it holds do.
/// </summary>
public class Parameter_Collection_Values
{
    private int _model_id;
    private string _Parameter_Name;
    private string _Parameter_Value;
    private string _Multiple_Parameter_Value;

    #region Port

    private CognosPromptTypeItem _Cognos_Parameter_Value;
    private CognosPromptTypeItemCollection _Prompt_Data_List;

    #endregion Port

    #region BIP

    private BIPPromptTypeItem _BIP_Parameter_Type;

    #endregion BIP

    #region SAP

    private SAPPromptTypeItem _Parameter_Type;
    private SAPPromptTypeItem _Parameter_Crystal_Type;
    private SAPCrystalAttributeTypeItem _Parameter_Attribute_Type;
    private SAPPromptTypeItemCollection _Parameter_Type_Collection;
    private BIPPromptTypeItemCollection _BIP_Parameter_Type_Collection;
    private SAPCrystalPromptTypeItemCollection _Parameter_CrystalType_Collection;
    private SAPCrystalPromptValueTypeCollection _Parameter_CrystalValueType_Collection;

    #endregion SAP

    #region Cognos

    private CognosPromptValueType _Selected_Cognos_PromptValueType;
    private CognosPromptValueTypeCollection _Cognos_Prompt_Value_Type;

    #endregion Cognos

    #region MS VIEWGEN

    private MSPromptTypeItemCollection _Prompt_Data_List_MS;
    private string _Prompt_Data_List_MS_key;
    private MSPromptTypeItem _MS_Parameter_Value;
    private MSPromptValueType _Selected_MS_PromptValueType;
    private MSPromptValueTypeCollection _MS_Prompt_Value_Type;

    #endregion MS VIEWGEN

    private bool _Is_Required;

    public int model_id
    {
        get { return _model_id; }
        set { _model_id = value; }
    }

    /// <summary>
    /// Same pattern as the other string properties here: a null or empty backing field is replaced
    /// by string.Empty on read, so callers never see null even after assigning null.
    /// </summary>
    public string Parameter_Name
    {
        get
        {
            if (string.IsNullOrEmpty(_Parameter_Name))
            {
                _Parameter_Name = string.Empty;
            }
            return _Parameter_Name;
        }
        set { _Parameter_Name = value; }
    }

    public string Parameter_Value
    {
        get
        {
            if (string.IsNullOrEmpty(_Parameter_Value))
            {
                _Parameter_Value = string.Empty;
            }
            return _Parameter_Value;
        }
        set { _Parameter_Value = value; }
    }

    public string Multiple_Parameter_Value
    {
        get
        {
            if (string.IsNullOrEmpty(_Multiple_Parameter_Value))
            {
                _Multiple_Parameter_Value = string.Empty;
            }
            return _Multiple_Parameter_Value;
        }
        set { _Multiple_Parameter_Value = value; }
    }

    #region Port

    /// <summary>
    /// Created blank on first read and then kept, so repeated reads return the same instance and
    /// edits made through it persist.
    /// </summary>
    public CognosPromptTypeItem Cognos_Parameter_Value
    {
        get
        {
            if (_Cognos_Parameter_Value == null)
            {
                _Cognos_Parameter_Value = new CognosPromptTypeItem(string.Empty, false, string.Empty);
            }
            return _Cognos_Parameter_Value;
        }
        set { _Cognos_Parameter_Value = value; }
    }

    /// <summary>
    /// Starts as an empty list, unlike the enum-backed collections, which prefill themselves;
    /// assigning null just makes the next read create a new empty list.
    /// </summary>
    public CognosPromptTypeItemCollection Prompt_Data_List
    {
        get
        {
            if (_Prompt_Data_List == null)
            {
                _Prompt_Data_List = new CognosPromptTypeItemCollection() { };
            }
            return _Prompt_Data_List;
        }
        set { _Prompt_Data_List = value; }
    }

    #endregion Port

    #region BIP

    /// <summary>
    /// The getter defaults to the first BIP entry, which is Text in a freshly built collection. The
    /// setter never stores the object it is given; it stores the collection's own entry whose Item
    /// matches. For example, assigning a new BIPPromptTypeItem whose Item is "Menu" stores the
    /// collection's second entry. If no entry matches, the field becomes null, and the next read
    /// falls back to the first entry.
    /// </summary>
    public BIPPromptTypeItem BIP_Parameter_Type
    {
        get
        {
            if (_BIP_Parameter_Type == null)
            {
                _BIP_Parameter_Type = BIP_Parameter_Type_Collection.FirstOrDefault();
            }
            return _BIP_Parameter_Type;
        }
        set
        {
            if (value != null)
            {
                // Item comparison is an ordinary case-sensitive string equality, so "menu" would
                // not match "Menu".
                _BIP_Parameter_Type = BIP_Parameter_Type_Collection.AsEnumerable().Where(r => r.Item == value.Item).FirstOrDefault();
            }
            else
            {
                _BIP_Parameter_Type = BIP_Parameter_Type_Collection.FirstOrDefault();
            }
        }
    }

    #endregion BIP

    #region SAP

    /// <summary>
    /// Same snap-to-collection pattern as BIP_Parameter_Type, matched on Item against
    /// Parameter_Type_Collection. The stored selection is not recomputed if that collection is
    /// later replaced, so it can then point at an object outside the new collection.
    /// </summary>
    public SAPPromptTypeItem Parameter_Type
    {
        get
        {
            if (_Parameter_Type == null)
            {
                _Parameter_Type = Parameter_Type_Collection.FirstOrDefault();
            }
            return _Parameter_Type;
        }
        set
        {
            if (value != null)
            {
                _Parameter_Type = Parameter_Type_Collection.AsEnumerable().Where(r => r.Item == value.Item).FirstOrDefault();
            }
            else
            {
                _Parameter_Type = Parameter_Type_Collection.FirstOrDefault();
            }
        }
    }

    /// <summary>
    /// Typed as SAPPromptTypeItem but drawn from Parameter_CrystalType_Collection, whose Item names
    /// are the three ParameterField members of SAPPromptType. Matching works on those names.
    /// </summary>
    public SAPPromptTypeItem Parameter_Crystal_Type
    {
        get
        {
            if (_Parameter_Crystal_Type == null)
            {
                _Parameter_Crystal_Type = Parameter_CrystalType_Collection.FirstOrDefault();
            }
            return _Parameter_Crystal_Type;
        }
        set
        {
            if (value != null)
            {
                _Parameter_Crystal_Type = Parameter_CrystalType_Collection.AsEnumerable().Where(r => r.Item == value.Item).FirstOrDefault();
            }
            else
            {
                _Parameter_Crystal_Type = Parameter_CrystalType_Collection.FirstOrDefault();
            }
        }
    }

    /// <summary>
    /// Defaults to the first Crystal value type, String. A value whose Item is not one of the seven
    /// names in Parameter_CrystalValueType_Collection leaves the field null until the next read
    /// picks String.
    /// </summary>
    public SAPCrystalAttributeTypeItem Parameter_Attribute_Type
    {
        get
        {
            if (_Parameter_Attribute_Type == null)
            {
                _Parameter_Attribute_Type = Parameter_CrystalValueType_Collection.FirstOrDefault();
            }
            return _Parameter_Attribute_Type;
        }
        set
        {
            if (value != null)
            {
                _Parameter_Attribute_Type = Parameter_CrystalValueType_Collection.AsEnumerable().Where(r => r.Item == value.Item).FirstOrDefault();
            }
            else
            {
                _Parameter_Attribute_Type = Parameter_CrystalValueType_Collection.FirstOrDefault();
            }
        }
    }

    // Bind SAP Mode Parameter Type  Type
    public SAPPromptTypeItemCollection Parameter_Type_Collection
    {
        // The lazily built default holds the three SAPPromptType entries, so Parameter_Type has a
        // first entry to fall back on unless a caller assigns an empty collection.
        get
        {
            if (_Parameter_Type_Collection == null)
            {
                _Parameter_Type_Collection = new SAPPromptTypeItemCollection() { };
            }
            return _Parameter_Type_Collection;
        }
        set { _Parameter_Type_Collection = value; }
    }

    // Bind BIP Type
    public BIPPromptTypeItemCollection BIP_Parameter_Type_Collection
    {
        get
        {
            if (_BIP_Parameter_Type_Collection == null)
            {
                _BIP_Parameter_Type_Collection = new BIPPromptTypeItemCollection() { };
            }
            return _BIP_Parameter_Type_Collection;
        }
        set { _BIP_Parameter_Type_Collection = value; }
    }

    // Bind SAP Mode CrystalParameter  Type
    public SAPCrystalPromptTypeItemCollection Parameter_CrystalType_Collection
    {
        get
        {
            if (_Parameter_CrystalType_Collection == null)
            {
                _Parameter_CrystalType_Collection = new SAPCrystalPromptTypeItemCollection() { };
            }
            return _Parameter_CrystalType_Collection;
        }
        set { _Parameter_CrystalType_Collection = value; }
    }

    public SAPCrystalPromptValueTypeCollection Parameter_CrystalValueType_Collection
    {
        get
        {
            if (_Parameter_CrystalValueType_Collection == null)
            {
                _Parameter_CrystalValueType_Collection = new SAPCrystalPromptValueTypeCollection() { };
            }
            return _Parameter_CrystalValueType_Collection;
        }
        set { _Parameter_CrystalValueType_Collection = value; }
    }

    #endregion SAP

    #region Cognos

    /// <summary>
    /// Matches on the Value text, not on Id. Assigning new CognosPromptValueType(7, "Custom
    /// Values") stores the collection's entry with Id 1. Null, or text matching nothing, ends up at
    /// "Pre-Defined Values", the first entry.
    /// </summary>
    public CognosPromptValueType Selected_Cognos_PromptValueType
    {
        get
        {
            if (_Selected_Cognos_PromptValueType == null)
            {
                _Selected_Cognos_PromptValueType = Cognos_Prompt_Value_Type.FirstOrDefault();
            }
            return _Selected_Cognos_PromptValueType;
        }
        set
        {
            if (value != null)
            {
                _Selected_Cognos_PromptValueType = Cognos_Prompt_Value_Type.AsEnumerable().Where(r => r.Value == value.Value).FirstOrDefault();
            }
            else
            {
                _Selected_Cognos_PromptValueType = Cognos_Prompt_Value_Type.FirstOrDefault();
            }
        }
    }
    /// <summary>
    /// The default collection holds exactly the two entries added by its parameterless constructor.
    /// </summary>
    public CognosPromptValueTypeCollection Cognos_Prompt_Value_Type
    {
        get
        {
            if (_Cognos_Prompt_Value_Type == null)
            {
                _Cognos_Prompt_Value_Type = new CognosPromptValueTypeCollection() { };
            }
            return _Cognos_Prompt_Value_Type;
        }
        set { _Cognos_Prompt_Value_Type = value; }
    }

    #endregion Cognos

    #region MS VIEWGEN PROMPT

    /// <summary>
    /// Starts empty; callers fill it with the MS prompt items that belong to this parameter.
    /// </summary>
    public MSPromptTypeItemCollection Prompt_Data_List_MS
    {
        get
        {
            if (_Prompt_Data_List_MS == null)
            {
                _Prompt_Data_List_MS = new MSPromptTypeItemCollection() { };
            }
            return _Prompt_Data_List_MS;
        }
        set { _Prompt_Data_List_MS = value; }
    }

    public string Prompt_Data_List_MS_Key
    {
        get
        {
            if (string.IsNullOrEmpty(_Prompt_Data_List_MS_key))
            {
                _Prompt_Data_List_MS_key = string.Empty;
            }
            return _Prompt_Data_List_MS_key;
        }
        set { _Prompt_Data_List_MS_key = value; }
    }

    /// <summary>
    /// Created blank on first read with Selected false, so bindings to its Key, Value or Selection
    /// always have an object to read.
    /// </summary>
    public MSPromptTypeItem MS_Parameter_Value
    {
        get
        {
            if (_MS_Parameter_Value == null)
            {
                _MS_Parameter_Value = new MSPromptTypeItem(string.Empty, string.Empty, false, string.Empty);
            }
            return _MS_Parameter_Value;
        }
        set { _MS_Parameter_Value = value; }
    }

    /// <summary>
    /// Same Value-text matching as the Cognos selection, against the entries built from
    /// EnumWebPromptType names. The default is whichever name comes first in that list.
    /// </summary>
    public MSPromptValueType Selected_MS_PromptValueType
    {
        get
        {
            if (_Selected_MS_PromptValueType == null)
            {
                _Selected_MS_PromptValueType = MS_Prompt_Value_Type.FirstOrDefault();
            }
            return _Selected_MS_PromptValueType;
        }
        set
        {
            if (value != null)
            {
                _Selected_MS_PromptValueType = MS_Prompt_Value_Type.AsEnumerable().Where(r => r.Value == value.Value).FirstOrDefault();
            }
            else
            {
                _Selected_MS_PromptValueType = MS_Prompt_Value_Type.FirstOrDefault();
            }
        }
    }
    /// <summary>
    /// Built from every name of EnumWebPromptType on first read, so its contents follow that enum
    /// rather than a fixed list.
    /// </summary>
    public MSPromptValueTypeCollection MS_Prompt_Value_Type
    {
        get
        {
            if (_MS_Prompt_Value_Type == null)
            {
                _MS_Prompt_Value_Type = new MSPromptValueTypeCollection() { };
            }
            return _MS_Prompt_Value_Type;
        }
        set { _MS_Prompt_Value_Type = value; }
    }

    public bool Is_Required
    {
        get { return _Is_Required; }
        set { _Is_Required = value; }
    }

    #endregion MS VIEWGEN PROMPT
}

#region Cognos

/// <summary>
/// One choice in the Cognos value-type picker: an Id with display text. Each setter calls
/// OnPropertyChanged with a lambda naming the property.
/// </summary>
public class CognosPromptValueType : SelvivikViewModelBase
{
    private int _Id;
    private string _Value;
    public int Id
    {
        get
        {
            return _Id;
        }

        set
        {
            _Id = value;
            OnPropertyChanged(() => Id);
        }
    }

    /// <summary>
    /// Reads back as empty when unset or set to null, which keeps the Value comparison in
    /// Selected_Cognos_PromptValueType free of null checks.
    /// </summary>
    public string Value
    {
        get
        {
            if (string.IsNullOrEmpty(_Value))
            {
                _Value = string.Empty;
            }

            return _Value;
        }

        set
        {
            _Value = value;
            OnPropertyChanged(() => Value);
        }
    }

    public CognosPromptValueType(int __id, string __value)
    {
        Id = __id;
        Value = __value;
    }

}
/// <summary>
/// Only the parameterless constructor seeds the two fixed choices, with Ids 0 and 1. The other
/// constructors start from an empty base list and hold only what they are given.
/// </summary>
public class CognosPromptValueTypeCollection : ObservableCollection<CognosPromptValueType>
{
    public CognosPromptValueTypeCollection()
    {
        // The list is already empty at this point, so Clear changes nothing before the two entries
        // are added.
        Clear();
        Add(new CognosPromptValueType(0, "Pre-Defined Values"));
        Add(new CognosPromptValueType(1, "Custom Values"));
    }

    /// <summary>
    /// Copies the items in the order of the sorted sequence; the parameter type only accepts the
    /// result of an OrderBy or ThenBy.
    /// </summary>
    public CognosPromptValueTypeCollection(IOrderedEnumerable<CognosPromptValueType> enumerable)
    {
        foreach (var item in enumerable)
        {
            Add(item);
        }
    }

    public CognosPromptValueTypeCollection(CognosPromptValueType item)
    {
        Add(item);
    }

    /// <summary>
    /// Appends every item of another collection by reference and ignores null. The single-item Add
    /// inherited from ObservableCollection raises one change notification per item.
    /// </summary>
    public void Add(CognosPromptValueTypeCollection cCollection)
    {
        if (cCollection != null)
        {
            foreach (CognosPromptValueType val in cCollection)
            {
                Add(val);
            }
        }
    }
}

/// <summary>
/// One selectable prompt entry for the Cognos side: a Key, a bool Value and a Selection string.
/// Both strings read back as empty, never null.
/// </summary>
public class CognosPromptTypeItem : SelvivikViewModelBase
{
    string _Key, _Selection;

    public string Key
    {
        get
        {
            if (string.IsNullOrEmpty(_Key))
            {
                _Key = string.Empty;
            }

            return _Key;
        }

        set
        {
            _Key = value;
            OnPropertyChanged(() => Key);
        }
    }

    bool _Value;

    public bool Value
    {
        get
        {
            return _Value;
        }

        set
        {
            _Value = value;
            OnPropertyChanged(() => Value);
        }
    }

    public string Selection
    {
        get
        {
            if (string.IsNullOrEmpty(_Selection))
            {
                _Selection = string.Empty;
            }

            return _Selection;
        }

        set
        {
            _Selection = value;
            OnPropertyChanged(() => Selection);
        }
    }

    /// <summary>
    /// Selection is not set here, so it reads as empty.
    /// </summary>
    public CognosPromptTypeItem(string i_key, bool i_value)
    {
        Key = i_key;
        Value = i_value;
    }

    public CognosPromptTypeItem(string i_key, bool i_value, string i_selection)
    {
        Key = i_key;
        Value = i_value;
        Selection = i_selection;
    }
}

/// <summary>
/// Starts empty in every constructor except those given items; nothing is seeded.
/// </summary>
public class CognosPromptTypeItemCollection : ObservableCollection<CognosPromptTypeItem>
{
    public CognosPromptTypeItemCollection()
    {
    }

    public CognosPromptTypeItemCollection(IOrderedEnumerable<CognosPromptTypeItem> enumerable)
    {
        foreach (var item in enumerable)
        {
            Add(item);
        }
    }

    public CognosPromptTypeItemCollection(CognosPromptTypeItem item)
    {
        Add(item);
    }

    public void Add(CognosPromptTypeItemCollection cCollection)
    {
        if (cCollection != null)
        {
            foreach (CognosPromptTypeItem val in cCollection)
            {
                Add(val);
            }
        }
    }
}

#endregion Cognos

#region SAP

/// <summary>
/// One Crystal parameter value type: an Id and an Item holding a SAPCrystalAttributeType member
/// name.
/// </summary>
public class SAPCrystalAttributeTypeItem : SelvivikViewModelBase
{
    private int _id;
    private string _Item;
    private string _Item_Description;

    public int Id
    {
        get
        {
            return _id;
        }

        set
        {
            _id = value;
            OnPropertyChanged(() => Id);
        }
    }

    public string Item
    {
        get
        {
            if (string.IsNullOrEmpty(_Item))
            {
                _Item = string.Empty;
            }

            return _Item;
        }

        set
        {
            _Item = value;
            OnPropertyChanged(() => Item);
        }
    }

    public string Item_Description
    {
        get
        {
            // Recomputed on every read, so the field only keeps the last result. Enum.Parse needs
            // Item to be a member name of SAPCrystalAttributeType, or a number in text form. A
            // blank Item, which is the default, makes the read throw ArgumentException. Items
            // built by SAPCrystalPromptValueTypeCollection always satisfy this.
            _Item_Description = EnumHelper.GetEnumDescription((SAPCrystalAttributeType)Enum.Parse(typeof(SAPCrystalAttributeType), Item));

            return _Item_Description;
        }
    }
}

/// <summary>
/// Item holds a SAPPromptType member name; this type serves both the SAP prompt-type list and the
/// Crystal prompt-type list.
/// </summary>
public class SAPPromptTypeItem : SelvivikViewModelBase
{
    private int _id;
    private string _Item;
    private string _Item_Description;

    public int Id
    {
        get
        {
            return _id;
        }

        set
        {
            _id = value;
            OnPropertyChanged(() => Id);
        }
    }

    public string Item
    {
        get
        {
            if (string.IsNullOrEmpty(_Item))
            {
                _Item = string.Empty;
            }

            return _Item;
        }

        set
        {
            _Item = value;
            OnPropertyChanged(() => Item);
        }
    }

    public string Item_Description
    {
        get
        {
            // Same parse as in SAPCrystalAttributeTypeItem, against SAPPromptType. The
            // ParameterField names stored by the Crystal list parse here because they are members
            // of the same enum.
            _Item_Description = EnumHelper.GetEnumDescription((SAPPromptType)Enum.Parse(typeof(SAPPromptType), Item));

            return _Item_Description;
        }
    }
}

/// <summary>
/// Item holds a BIPPromptType member name, set by BIPPromptTypeItemCollection.
/// </summary>
public class BIPPromptTypeItem : SelvivikViewModelBase
{
    private int _id;
    private string _Item;
    private string _Item_Description;

    public int Id
    {
        get
        {
            return _id;
        }

        set
        {
            _id = value;
            OnPropertyChanged(() => Id);
        }
    }

    public string Item
    {
        get
        {
            if (string.IsNullOrEmpty(_Item))
            {
                _Item = string.Empty;
            }

            return _Item;
        }

        set
        {
            _Item = value;
            OnPropertyChanged(() => Item);
        }
    }

    public string Item_Description
    {
        get
        {
            // Throws for a blank or unknown Item, as the other descriptions do, because Enum.Parse
            // rejects it.
            _Item_Description = EnumHelper.GetEnumDescription((BIPPromptType)Enum.Parse(typeof(BIPPromptType), Item));

            return _Item_Description;
        }
    }
}

/// <summary>
/// collection class for Data Value prompt type
/// </summary>
public class SAPPromptTypeItemCollection : ObservableCollection<SAPPromptTypeItem>
{
    /// <summary>
    /// Each entry's Id is the enum's numeric value and its Item is the member name, so
    /// Item_Description can parse the name back.
    /// </summary>
    public SAPPromptTypeItemCollection()
    {
        Clear();
        Add(new SAPPromptTypeItem { Id = (int)SAPPromptType.IsS, Item = SAPPromptType.IsS.ToString() });
        Add(new SAPPromptTypeItem { Id = (int)SAPPromptType.IsM, Item = SAPPromptType.IsM.ToString() });
        Add(new SAPPromptTypeItem { Id = (int)SAPPromptType.IsR, Item = SAPPromptType.IsR.ToString() });
    }
}

/// <summary>
///  collection class for Data Value prompt type in BIP Mode
/// </summary>
public class BIPPromptTypeItemCollection : ObservableCollection<BIPPromptTypeItem>
{
    /// <summary>
    /// Fixed order Text, Menu, Date; the first entry is the default that BIP_Parameter_Type falls
    /// back to.
    /// </summary>
    public BIPPromptTypeItemCollection()
    {
        Clear();
        Add(new BIPPromptTypeItem { Id = (int)BIPPromptType.Text, Item = BIPPromptType.Text.ToString() });
        Add(new BIPPromptTypeItem { Id = (int)BIPPromptType.Menu, Item = BIPPromptType.Menu.ToString() });
        Add(new BIPPromptTypeItem { Id = (int)BIPPromptType.Date, Item = BIPPromptType.Date.ToString() });
    }
}

public class SAPCrystalPromptTypeItemCollection : ObservableCollection<SAPPromptTypeItem>
{
    /// <summary>
    /// Ids here are list positions 0 to 2, not the enum's numeric values. Items are still
    /// SAPPromptType names, so Parameter_Crystal_Type matching and Item_Description work on them.
    /// </summary>
    public SAPCrystalPromptTypeItemCollection()
    {
        Clear();
        Add(new SAPPromptTypeItem { Id = 0, Item = SAPPromptType.ParameterFieldDiscreteValue.ToString() });
        Add(new SAPPromptTypeItem { Id = 1, Item = SAPPromptType.ParameterFieldRangeValue.ToString() });
        Add(new SAPPromptTypeItem { Id = 2, Item = SAPPromptType.ParameterFieldDiscreteRangeValue.ToString() });
    }
}

/// <summary>
/// Seven fixed value types in this order; String comes first and is the default for
/// Parameter_Attribute_Type.
/// </summary>
public class SAPCrystalPromptValueTypeCollection : ObservableCollection<SAPCrystalAttributeTypeItem>
{
    public SAPCrystalPromptValueTypeCollection()
    {
        Clear();
        Add(new SAPCrystalAttributeTypeItem { Id = (int)SAPCrystalAttributeType.String, Item = SAPCrystalAttributeType.String.ToString() });
        Add(new SAPCrystalAttributeTypeItem { Id = (int)SAPCrystalAttributeType.Double, Item = SAPCrystalAttributeType.Double.ToString() });
        Add(new SAPCrystalAttributeTypeItem { Id = (int)SAPCrystalAttributeType.Boolean, Item = SAPCrystalAttributeType.Boolean.ToString() });
        Add(new SAPCrystalAttributeTypeItem { Id = (int)SAPCrystalAttributeType.DateTime, Item = SAPCrystalAttributeType.DateTime.ToString() });
        Add(new SAPCrystalAttributeTypeItem { Id = (int)SAPCrystalAttributeType.Time, Item = SAPCrystalAttributeType.Time.ToString() });
        Add(new SAPCrystalAttributeTypeItem { Id = (int)SAPCrystalAttributeType.Date, Item = SAPCrystalAttributeType.Date.ToString() });
        Add(new SAPCrystalAttributeTypeItem { Id = (int)SAPCrystalAttributeType.Null, Item = SAPCrystalAttributeType.Null.ToString() });
    }
}

#endregion SAP

#region MS VIEWGEN

/// <summary>
/// One choice in the MS value-type picker, pairing an EnumWebPromptType value with its name.
/// </summary>
public class MSPromptValueType : SelvivikViewModelBase
{
    private int _Id;
    private string _Value;
    public int Id
    {
        get
        {
            return _Id;
        }

        set
        {
            _Id = value;
            OnPropertyChanged(() => Id);
        }
    }

    public string Value
    {
        get
        {
            if (string.IsNullOrEmpty(_Value))
            {
                _Value = string.Empty;
            }

            return _Value;
        }

        set
        {
            _Value = value;
            OnPropertyChanged(() => Value);
        }
    }

    public MSPromptValueType(int __id, string __value)
    {
        Id = __id;
        Value = __value;
    }
}

public class MSPromptValueTypeCollection : ObservableCollection<MSPromptValueType>
{
    /// <summary>
    /// Enum.GetNames returns names ordered by their underlying value. Two names that share a value
    /// therefore produce two entries with the same Id but different Value text.
    /// </summary>
    public MSPromptValueTypeCollection()
    {
        Clear();
        foreach (string item in Enum.GetNames(typeof(EnumWebPromptType)))
        {
            // Unboxing the parsed enum straight to int requires EnumWebPromptType to have int as
            // its underlying type; any other type would throw InvalidCastException here.
            Add(new MSPromptValueType((int)Enum.Parse(typeof(EnumWebPromptType), item), item));
        }
    }

    public MSPromptValueTypeCollection(IOrderedEnumerable<MSPromptValueType> enumerable)
    {
        foreach (var item in enumerable)
        {
            Add(item);
        }
    }

    public MSPromptValueTypeCollection(MSPromptValueType item)
    {
        Add(item);
    }

    public void Add(MSPromptValueTypeCollection cCollection)
    {
        if (cCollection != null)
        {
            foreach (MSPromptValueType val in cCollection)
            {
                Add(val);
            }
        }
    }
}

/// <summary>
/// One MS prompt entry carrying Key, Value, Selection text and a Selected flag; the parameterless
/// constructor leaves all three strings reading as empty and Selected false.
/// </summary>
[Serializable]
public class MSPromptTypeItem : SelvivikViewModelBase
{
    public MSPromptTypeItem()
    { }
    private string _Key, _Value, _Selection;

    public string Key
    {
        get
        {
            if (string.IsNullOrEmpty(_Key))
            {
                _Key = string.Empty;
            }

            return _Key;
        }

        set
        {
            _Key = value;
            OnPropertyChanged(() => Key);
        }
    }

    public string Value
    {
        get
        {
            if (string.IsNullOrEmpty(_Value))
            {
                _Value = string.Empty;
            }
            return _Value;
        }

        set
        {
            _Value = value;
            OnPropertyChanged(() => Value);
        }
    }

    bool _selected;

    public bool Selected
    {
        get
        {
            return _selected;
        }

        set
        {
            _selected = value;
            OnPropertyChanged(() => Selected);
        }
    }

    public string Selection
    {
        get
        {
            if (string.IsNullOrEmpty(_Selection))
            {
                _Selection = string.Empty;
            }

            return _Selection;
        }

        set
        {
            _Selection = value;
            OnPropertyChanged(() => Selection);
        }
    }

    public MSPromptTypeItem(string i_key, string i_value, bool i_Selected)
    {
        Key = i_key;
        Selected = i_Selected;
    }

    public MSPromptTypeItem(string i_key, string i_value, bool i_Selected, string i_selection)
    {
        Key = i_key;
        Value = i_value;
        Selected = i_Selected;
        Selection = i_selection;
    }
}

[Serializable]
public class MSPromptTypeItemCollection : ObservableCollection<MSPromptTypeItem>
{
    public MSPromptTypeItemCollection()
    {
    }

    public MSPromptTypeItemCollection(IOrderedEnumerable<MSPromptTypeItem> enumerable)
    {
        foreach (var item in enumerable)
        {
            Add(item);
        }
    }

    /// <summary>
    /// Copies references, not items, so an edit to an entry's Selected or Selection shows in both
    /// collections.
    /// </summary>
    public MSPromptTypeItemCollection(MSPromptTypeItemCollection enumerable)
    {
        foreach (var item in enumerable)
        {
            Add(item);
        }
    }

    public MSPromptTypeItemCollection(MSPromptTypeItem item)
    {
        Add(item);
    }

    /// <summary>
    /// Appends every item of another collection in order and skips null, like the matching Add on
    /// the Cognos and MS value-type collections.
    /// </summary>
    public void Add(MSPromptTypeItemCollection cCollection)
    {
        if (cCollection != null)
        {
            foreach (MSPromptTypeItem val in cCollection)
            {
                Add(val);
            }
        }
    }
}

#endregion MS VIEWGEN
}

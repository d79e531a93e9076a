/*
 * Keeps the left and right projects, generic over open info, object type enum and item base.
 * Either side may be null. BothSidesLoaded needs both sides set, AnySideLoaded needs at least one,
 * and both are recomputed from the current values on every read.
 */
using System;
using System.Windows;

namespace GarmeZo.Data;


public class XAppState<TProjectOpenInfo, ObjectTypeEnum, TProjectItemBase> where TProjectOpenInfo : XProjectOpenInfo where ObjectTypeEnum : Enum
{
    private XProject<TProjectOpenInfo, ObjectTypeEnum, TProjectItemBase> _left;
    private XProject<TProjectOpenInfo, ObjectTypeEnum, TProjectItemBase> _right;

    public XProject<TProjectOpenInfo, ObjectTypeEnum, TProjectItemBase> Left
    {
        get => _left;
        set => _left = value;
    }

    public XProject<TProjectOpenInfo, ObjectTypeEnum, TProjectItemBase> Right
    {
        get => _right;
        set => _right = value;
    }

    public bool BothSidesLoaded
    {
        get => Left != null && Right != null;
    }

    public bool AnySideLoaded
    {
        get => Left != null || Right != null;
    }
}

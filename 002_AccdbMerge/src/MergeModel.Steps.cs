using System;
using System.Collections.Generic;

/// <summary>
/// The script steps' members. Building and applying the merge script is not written yet: these
/// members say so when called. Only a plain script step gives back its own text.
/// </summary>
internal partial class MergeModel
{
    static NotImplementedException NotWritten(string member)
    {
        return new NotImplementedException("MergeModel." + member + " is not written yet.");
    }

    internal partial class OrderedSource
    {
        public List<string> GetFieldNames(ScriptContext context)
        {
            throw NotWritten("OrderedSource.GetFieldNames");
        }
    }

    internal partial class ChainedItem
    {
        public string BuildScript(ScriptContext context)
        {
            throw NotWritten("ChainedItem.BuildScript");
        }

        public void Apply(ScriptContext context)
        {
            throw NotWritten("ChainedItem.Apply");
        }
    }

    internal partial class NamedReference
    {
        public string BuildScript(ScriptContext context)
        {
            throw NotWritten("NamedReference.BuildScript");
        }

        public void Apply(ScriptContext context)
        {
            throw NotWritten("NamedReference.Apply");
        }
    }

    internal partial class TargetReference
    {
        public string BuildScript(ScriptContext context)
        {
            throw NotWritten("TargetReference.BuildScript");
        }

        public void Apply(ScriptContext context)
        {
            throw NotWritten("TargetReference.Apply");
        }
    }

    internal partial class DiffStatusItem
    {
        public string BuildScript(ScriptContext context)
        {
            throw NotWritten("DiffStatusItem.BuildScript");
        }

        public void Apply(ScriptContext context)
        {
            throw NotWritten("DiffStatusItem.Apply");
        }
    }

    internal partial class ItemOptions
    {
        public string BuildScript(ScriptContext context)
        {
            throw NotWritten("ItemOptions.BuildScript");
        }

        public void Apply(ScriptContext context)
        {
            throw NotWritten("ItemOptions.Apply");
        }
    }

    internal partial class ScriptItem
    {
        /// <summary>
        /// A script step's script is its own text.
        /// </summary>
        public string BuildScript(ScriptContext context)
        {
            return Text;
        }

        public void Apply(ScriptContext context)
        {
            throw NotWritten("ScriptItem.Apply");
        }
    }

    internal abstract partial class DiffStepBase
    {
        public void SetBounds(int left, int top, int right, int bottom, int level)
        {
            throw NotWritten("DiffStepBase.SetBounds");
        }

        public void Visit(DiffSetBase diffSet)
        {
            throw NotWritten("DiffStepBase.Visit");
        }

        public void Validate()
        {
            throw NotWritten("DiffStepBase.Validate");
        }
    }

    internal partial class RenameItem
    {
        public override string BuildScript(ScriptContext context)
        {
            throw NotWritten("RenameItem.BuildScript");
        }

        public override void Apply(ScriptContext context)
        {
            throw NotWritten("RenameItem.Apply");
        }
    }

    internal partial class RemoveItem
    {
        public override string BuildScript(ScriptContext context)
        {
            throw NotWritten("RemoveItem.BuildScript");
        }

        public override void Apply(ScriptContext context)
        {
            throw NotWritten("RemoveItem.Apply");
        }
    }

    internal partial class TableMapping2
    {
        public override string BuildScript(ScriptContext context)
        {
            throw NotWritten("TableMapping2.BuildScript");
        }

        public override void Apply(ScriptContext context)
        {
            throw NotWritten("TableMapping2.Apply");
        }
    }

    internal partial class ViewMapping
    {
        public override string BuildScript(ScriptContext context)
        {
            throw NotWritten("ViewMapping.BuildScript");
        }

        public override void Apply(ScriptContext context)
        {
            throw NotWritten("ViewMapping.Apply");
        }
    }

    internal partial class CustomQueryMapping
    {
        public override string BuildScript(ScriptContext context)
        {
            throw NotWritten("CustomQueryMapping.BuildScript");
        }

        public override void Apply(ScriptContext context)
        {
            throw NotWritten("CustomQueryMapping.Apply");
        }
    }
}

// FieldMapping is the name some files use for FieldMapItem (PageCache.cs): one type under both names.
global using FieldMapping = global::FieldMapItem;

/// <summary>
/// Project actions: load all or one by name, save, remove, close and reset.
/// </summary>
internal interface IProjectActions
{
    void LoadAll(bool reload = false);
    void Save();
    void Load(string name, bool force = false);
    void Remove(string name);
    void Close();
    void Reset();
}

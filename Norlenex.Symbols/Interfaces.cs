/*
 * Declares the contract through which a symbol editor's view model announces a symbol to insert.
 */
namespace Norlenex.Symbols
{
    /// <summary>
    /// 编辑器对应的view model的接口
    /// </summary>
    public interface ISymbolEditorVM
    {
        event InsertSymbolHandler OnInsertSymbol;
    }

    public delegate void InsertSymbolHandler(object sender, Symbol symbol);
}

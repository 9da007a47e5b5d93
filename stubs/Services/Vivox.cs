// Stand-in for Unity Vivox and its chat channel sample: types only, as uiVivox.cs and CanvasEditorManager.cs import them.
namespace Unity.Services.Vivox
{
    public sealed class ListDirectoryOptions { }
    public sealed class VivoxInstanceId { }
}

namespace Unity.Services.Samples.ChatChannel
{
    internal static class NamespaceHolder { }
}

namespace ChatChannelSample
{
    internal static class NamespaceHolder { }
}

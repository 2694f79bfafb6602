// Stand-in for the maker's framework (TraderX.Core), which can't be had: the file and image APIs of the
// content editor. The app only registers them; nothing calls them.
namespace TraderX.Core.FilesModule.Shared
{
    public interface IFilesApi
    {
    }

    public class FilesApiClient : IFilesApi
    {
    }
}

namespace TraderX.Core.ImagesModule.Shared
{
    public interface IImagesManagementApi
    {
    }

    public class ImagesManagementApiClient : IImagesManagementApi
    {
    }
}

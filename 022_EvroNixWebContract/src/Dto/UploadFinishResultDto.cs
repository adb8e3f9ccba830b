/*
 * Reports whether an upload finished, with a message and the stored file record.
 */
namespace EvroNix.Web.Contract.Dto
{
    /// <summary>
    /// 完成上传
    /// </summary>
    public class UploadFinishResultDto
    {
        public bool IsSuccess { get; set; }

        public string Msg { get; set; }

        public BrainFileStorageDto fileStorageDto { get; set; }
    }
}

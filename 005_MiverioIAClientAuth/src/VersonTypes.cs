/*
 * Lists two editions; 个人版 has value 0 and 专业版 has value 1.
 */
namespace Miverio.IA.Client.Auth
{
    public enum VersonTypes
    {
        个人版,
        专业版
    }
}

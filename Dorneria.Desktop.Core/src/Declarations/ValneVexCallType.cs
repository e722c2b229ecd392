/*
 * Names the HTTP verbs for ValneVex calls: Get, Post, Delete.
 */
namespace Dorneria.Desktop.Core.Declarations
{
    public enum ValneVexCallType
    {
        Get,
        Post, 
        Delete
    }
}

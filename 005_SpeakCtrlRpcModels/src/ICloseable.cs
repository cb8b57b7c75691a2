/*
 * Declares a single Close operation for implementing types to expose.
 */
namespace SpeakCtrlRpc.Models;

public interface ICloseable
{
    void Close();
}

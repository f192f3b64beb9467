/*
 * Declares asynchronous file operations addressed by a uri string: byte-level read and write,
 * create, delete, directory creation, and launching an installer that ends the process. The
 * interface extends IDisposable, so whoever holds an instance must dispose it.
 */
using System;
using System.Threading.Tasks;

namespace OrderCentral.Xamarin.Services.Abstractions
{
    public interface IFileSystem : IDisposable
    {
        /// <summary>
        /// Reads the content of a file and returns it as a byte array.
        /// </summary>
        /// <returns>The bytes of the file</returns>
        Task<byte[]> Read(string uri);


        /// <summary>
        /// Writes the content of a file from a byte array.
        /// </summary>
        Task<bool> Write(string uri, byte[] content);


        /// <summary>
        /// Creates a new file with provided path.
        /// </summary>
        /// <returns>A value indicating whether the file was created</returns>
        Task<bool> Create(string uri);


        /// <summary>
        /// Delete a file at the specified path.
        /// </summary>
        /// <returns>A value indicating whether the file was deleted</returns>
        Task<bool> Delete(string uri);


        /// <summary>
        /// Starts an install procedure and destroys the current process.
        /// </summary>
        Task InstallAndTerminate(string uri, Action completed);


        /// <summary>
        /// Creates a directory at the given uri; unlike Create and Delete, it returns no success
        /// value.
        /// </summary>
        Task CreateDirectory(string uri);
    }
}

/*
 * Saves devices to a file path or opens a file with a device list; Save takes a read-only list,
 * Open a mutable one, and both return bool.
 */
using System.Collections.Generic;
using Configurator;

namespace modernFVC.Project
{
    public interface IProjectLoader
    {
        bool Save(string filePath, IReadOnlyList<Device> devices);
        bool Open(string filePath, IList<Device> devices);

    }
}

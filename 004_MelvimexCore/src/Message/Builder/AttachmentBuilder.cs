/*
 * Copies attachment data into a new file inside a fresh GUID-named folder under the temp
 * directory, and returns an Attachment that points at that file. The file takes the last path
 * segment of the display name, or a random name when none is given.
 */
using System;
using System.IO;
using Melvimex.Core.Message.Builder.Contracts;
using Melvimex.Core.Message.Model;
using Melvimex.Core.Message.Model.Contracts;

namespace Melvimex.Core.Message.Builder;

public class AttachmentBuilder : IAttachmentBuilder
{
    public IAttachment Build(
        Stream data,
        string displayName = null,
        string mimeType = null,
        int? position = null)
    {
        var parentPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(parentPath);

        // GetFileName strips any directory part. A null displayName gets a random file name.
        var fileName = Path.GetFileName(displayName ?? Path.GetRandomFileName());
        var tempFilePath = Path.GetFullPath(Path.Combine(parentPath, fileName));
        // Compares full paths, so a name such as ".." that resolves to the temp root instead of
        // the new folder fails the check.
        if (!string.Equals(Path.GetDirectoryName(tempFilePath), Path.GetFullPath(parentPath),
                StringComparison.OrdinalIgnoreCase))
        {
            throw new ArgumentException("Display name is not a valid file name.", nameof(displayName));
        }

        // CreateNew throws if the file already exists. The using disposes the stream when Build
        // returns, so the attachment keeps only the path.
        using var fileStream = new FileStream(tempFilePath, FileMode.CreateNew);
        data.CopyTo(fileStream);
        fileStream.Flush();
        // The stream's Name is the full path. The attachment keeps the caller's displayName, not
        // the trimmed fileName.
        return new Attachment(fileStream.Name, displayName, mimeType, position);
    }
}

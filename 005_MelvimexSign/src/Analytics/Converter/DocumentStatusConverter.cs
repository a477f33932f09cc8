/*
 * Maps the signing model's document status onto the analytics document context's status enum, one
 * value to one value, so analytics contexts can report each document's state.
 */
using System;
using Melvimex.Analytics.Models.Com.Melvimex;
using Melvimex.Communication.Sign.Models;

namespace Melvimex.Sign.Analytics.Converter;

public static class DocumentStatusConverter
{
    public static DocumentContext.EDocumentStatus? ToContextDocumentStatus(EDocumentStatus modelDocumentStatus)
    {
        // Any status not among the five listed yields null rather than throwing, leaving the
        // fallback to the caller.
        return modelDocumentStatus switch
        {
            EDocumentStatus.Draft => DocumentContext.EDocumentStatus.DRAFT,
            EDocumentStatus.Prepared => DocumentContext.EDocumentStatus.PREPARED,
            EDocumentStatus.Signing => DocumentContext.EDocumentStatus.SIGNING,
            EDocumentStatus.Failed => DocumentContext.EDocumentStatus.FAILED,
            EDocumentStatus.Sealed => DocumentContext.EDocumentStatus.SEALED,
            _ => null
        };
    }
}

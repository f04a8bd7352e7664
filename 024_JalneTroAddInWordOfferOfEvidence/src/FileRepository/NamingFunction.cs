/*
 * Delegate mapping an original file name and Guid to a string.
 */
using System;

namespace JalneTro.AddIn.Word.OfferOfEvidence.FileRepository
{
    public delegate string NamingFunction(string originalFileName, Guid fileIdentifier);
}

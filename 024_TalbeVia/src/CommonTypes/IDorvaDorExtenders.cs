using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Channels;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Streaming;
using TalbeVia.CommonTypes.ServerTypes.Management;
using TalbeVia.ErrorHandling;
using TalbeVia.Diagnostics;

namespace TalbeVia.CommonTypes
{
	/// <summary>
	/// Μετάφραση και βοηθητικές μέθοδοι για το <see cref="ICoreService"/>.
	/// </summary>
	public static class IDorvaDorExtenders
	{
		/// <summary>
		/// Τα δεδομένα σε στήλες από τους πίνακες <see cref="DataSet"/> με τα αποτελέσματα τής κλήσης της
		/// <see cref="ICoreService.GetInstructionsListStreamed"/> σε DataRows.
		/// </summary>
		/// <param name="server">Η διεπαφή <see cref="ICoreService"/>.</param>
		/// <param name="sessionGuid">Το <see cref="Guid"/> του τρέχοντος εξυπηρετητή</param>
		/// <param name="instructionType">Ο τύπος διαταγής</param>
		/// <param name="startPosition">Η θέση της πρώτης εγγραφής.</param>
		/// <param name="itemCount">Ο αριθμός των εγγράφων.</param>
		/// <param name="groupAttributes">Που υλοποιούν το είδος των ομαδοποιήσεων που ζητήθηκαν από τον πελάτη.</param>
		/// <param name="members">Οι τίτλοι των μελών που επιστρέφονται.</param>
		/// <param name="constraint">Ο περιορισμός αναζήτησης.</param>
		/// <param name="options">Οι επιλογές.</param>
		/// <param name="disableLogging">Η καταγραφή (false -> logging enabled)</param>
		public static Stream GetInstructionsListStreamed(this IDorvaDor server, Guid sessionGuid, InstructionType instructionType,
			int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint, GetListOptions options, bool disableLogging)
		{
			// The cast throws InvalidCastException if the server object does not also implement
			// ICoreService. Passing -1 as the folder id means the list is selected by
			// instructionType alone. The folder overload below does the opposite and fixes the
			// type to InstructionType.Default.
			return ((ICoreService)server).GetInstructionsListStreamed(sessionGuid, instructionType, -1, startPosition, itemCount, groupAttributes, members, constraint, options, disableLogging, StreamFormat.Default);
		}

		/// <summary>
		/// Τα δεδομένα σε στήλες από τους πίνακες <see cref="DataSet"/> με τα αποτελέσματα τής κλήσης της
		/// <see cref="ICoreService.GetInstructionsListStreamed"/> σε DataRows.
		/// </summary>
		/// <param name="server">Η διεπαφή <see cref="ICoreService"/>.</param>
		/// <param name="sessionGuid">Το <see cref="Guid"/> του τρέχοντος εξυπηρετητή</param>
		/// <param name="folderID">Το Id τού φακέλου από όπου θα διαβαστεί.</param>
		/// <param name="startPosition">Η θέση της πρώτης εγγραφής.</param>
		/// <param name="itemCount">Ο αριθμός των εγγράφων.</param>
		/// <param name="groupAttributes">Που υλοποιούν το είδος των ομαδοποιήσεων που ζητήθηκαν από τον πελάτη.</param>
		/// <param name="members">Οι τίτλοι των μελών που επιστρέφονται.</param>
		/// <param name="constraint">Ο περιορισμός αναζήτησης.</param>
		/// <param name="options">Οι επιλογές.</param>
		/// <param name="disableLogging">Η καταγραφή (false -> logging enabled)</param>
		public static Stream GetInstructionsListStreamed(this IDorvaDor server, Guid sessionGuid, int folderID,
			int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint, GetListOptions options, bool disableLogging)
		{
			// Mirror of the overload above: the folder id is given and the instruction type is
			// fixed to InstructionType.Default. Both overloads request StreamFormat.Default.
			return ((ICoreService)server).GetInstructionsListStreamed(sessionGuid, InstructionType.Default, folderID, startPosition, itemCount, groupAttributes, members, constraint, options, disableLogging, StreamFormat.Default);
		}

		/// <summary>
		/// Τα δεδομένα σε στήλες από τους πίνακες <see cref="DataSet"/> με τα αποτελέσματα τής κλήσης της
		/// <see cref="ICoreService.GetInstructionsListStreamed"/> σε DataRows.
		/// </summary>
		/// <param name="server">Η διεπαφή <see cref="ICoreService"/>.</param>
		/// <param name="sessionGuid">Το <see cref="Guid"/> του τρέχοντος εξυπηρετητή</param>
		/// <param name="instructionType">Ο τύπος διαταγής</param>
		/// <param name="startPosition">Η θέση της πρώτης εγγραφής.</param>
		/// <param name="itemCount">Ο αριθμός των εγγράφων.</param>
		/// <param name="groupAttributes">Που υλοποιούν το είδος των ομαδοποιήσεων που ζητήθηκαν από τον πελάτη.</param>
		/// <param name="members">Οι τίτλοι των μελών που επιστρέφονται.</param>
		/// <param name="constraint">Ο περιορισμός αναζήτησης.</param>
		/// <param name="options">Οι επιλογές.</param>
		/// <param name="disableLogging">Η καταγραφή (false -> logging enabled)</param>
		public static string GetInstructionsList(this IDorvaDor server, Guid sessionGuid, InstructionType instructionType,
			int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint, GetListOptions options, bool disableLogging)
		{
			// This call has ten arguments, so it resolves to the server's own ten-parameter member
			// and not to these nine-parameter extensions; it therefore does not recurse. The
			// folder id is -1 as in the streamed version.
			return server.GetInstructionsList(sessionGuid, instructionType, -1, startPosition, itemCount, groupAttributes, members, constraint, options, disableLogging);
		}

		/// <summary>
		/// Τα δεδομένα σε στήλες από τους πίνακες <see cref="DataSet"/> με τα αποτελέσματα τής κλήσης της
		/// <see cref="ICoreService.GetInstructionsListStreamed"/> σε DataRows.
		/// </summary>
		/// <param name="server">Η διεπαφή <see cref="ICoreService"/>.</param>
		/// <param name="sessionGuid">Το <see cref="Guid"/> του τρέχοντος εξυπηρετητή</param>
		/// <param name="folderID">Το Id τού φακέλου από όπου θα διαβαστεί.</param>
		/// <param name="startPosition">Η θέση της πρώτης εγγραφής.</param>
		/// <param name="itemCount">Ο αριθμός των εγγράφων.</param>
		/// <param name="groupAttributes">Που υλοποιούν το είδος των ομαδοποιήσεων που ζητήθηκαν από τον πελάτη.</param>
		/// <param name="members">Οι τίτλοι των μελών που επιστρέφονται.</param>
		/// <param name="constraint">Ο περιορισμός αναζήτησης.</param>
		/// <param name="options">Οι επιλογές.</param>
		/// <param name="disableLogging">Η καταγραφή (false -> logging enabled)</param>
		public static string GetInstructionsList(this IDorvaDor server, Guid sessionGuid, int folderID,
			int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint, GetListOptions options, bool disableLogging)
		{
			// Same ten-argument server member, with InstructionType.Default standing in for the
			// type, as in the streamed folder overload.
			return server.GetInstructionsList(sessionGuid, InstructionType.Default, folderID, startPosition, itemCount, groupAttributes, members, constraint, options, disableLogging);
		}

		/// <summary>
		/// Τα δεδομένα σε στήλες από τους πίνακες <see cref="DataSet"/> με τα αποτελέσματα τής κλήσης της
		/// <see cref="ICoreService.GetInstructionDataStreamed"/> σε DataRows.
		/// </summary>
		/// <param name="server">Η διεπαφή <see cref="ICoreService"/>.</param>
		/// <param name="sessionGuid">Το <see cref="Guid"/> του τρέχοντος εξυπηρετητή</param>
		/// <param name="instructionID">To Id της διαταγής.</param>
		/// <param name="groupAttributes">Που υλοποιούν το είδος των ομαδοποιήσεων που ζητήθηκαν από τον πελάτη.</param>
		/// <param name="members">Οι τίτλοι των μελών που επιστρέφονται, και μόνο για την ομαδοποίηση <see cref="GroupAttributes.Contains"/>.</param>
		/// <param name="disableLogging">Η καταγραφή (false -> logging enabled)</param>
		public static DataSet GetInstructionData(this IDorvaDor server, Guid sessionGuid, long instructionID, GroupAttributes groupAttributes, string[] members, bool disableLogging)
		{
			// Here StreamFormat comes before disableLogging, while GetDocumentStreamed takes them
			// in the reverse order. Keep the positions exact when editing either call.
			using (var sr = new DataStreamReader(((ICoreService)server).GetInstructionStreamed(sessionGuid, instructionID, groupAttributes, members, StreamFormat.Default, disableLogging)))
			{
				// FirstOrDefault runs inside the using block, so the data set is fully read before
				// the reader is disposed. Only the first data set is returned; any further ones in
				// the stream are dropped, and an empty stream yields null.
				return sr.ReadDataSets().FirstOrDefault();
			}
		}

		/// <summary>
		/// Τα δεδομένα σε στήλες από τους πίνακες <see cref="DataSet"/> με τα αποτελέσματα τής κλήσης της
		/// <see cref="ICoreService.GetDocumentStreamed"/> σε DataRows.
		/// </summary>
		/// <param name="server">Η διεπαφή <see cref="ICoreService"/>.</param>
		/// <param name="sessionGuid">Το <see cref="Guid"/> του τρέχοντος εξυπηρετητή</param>
		/// <param name="documentTypeID">Ο Id του τύπου <see cref="Document"/>.</param>
		/// <param name="documentID">Ο Id του συγκεκριμένου <see cref="Document"/>.</param>
		/// <param name="documentType">Ο τύπος του <see cref="Document"/>.</param>
		/// <param name="groupAttributes">Που υλοποιούν το είδος των ομαδοποιήσεων που ζητήθηκαν από τον πελάτη.</param>
		/// <param name="members">Οι τίτλοι των μελών που επιστρέφονται.</param>
		/// <param name="disableLogging">Η καταγραφή</param>
		public static DataSet GetDocumentData(this IDorvaDor server, Guid sessionGuid, long documentTypeID, long documentID, DocumentType documentType, GroupAttributes groupAttributes, string[] members, bool disableLogging)
		{
			// disableLogging is passed before StreamFormat here, which is the opposite order from
			// GetInstructionStreamed. The ICoreService cast has the same InvalidCastException risk
			// as the list calls.
			using (var sr = new DataStreamReader(((ICoreService)server).GetDocumentStreamed(sessionGuid, documentTypeID, documentID, documentType, groupAttributes, members, disableLogging, StreamFormat.Default)))
			{
				// As in GetInstructionData, only the first data set is returned, or null when the
				// stream holds none. It is read before the reader is disposed.
				return sr.ReadDataSets().FirstOrDefault();
			}
		}
	}
}

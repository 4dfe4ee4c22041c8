/*
 * Contract for the active card list, for selecting active cards by a maximum version, and for
 * building card XML files to the server or to a file, each build returning success plus error
 * text.
 */
using System.Collections.Generic;
using TalbeVia.Designer.DataLayer;

using System;

namespace TalbeVia.FlexibleCardConverter.BusinessLogic
{
	/// <summary>
  /// Manages create, build and save cards
	/// </summary>
	public interface ICardManager
	{
		IList<CardEntry> ActiveCards
		{
			get;
		  set;
		}

		IList<CardEntry> GetMaxActiveCards(Version maxCardVersion);
	  
		bool BuildAndSaveToServer(string[] xmlCardsFilesPath, bool needSaveToServer, string failedCardsDirectory, out string errors);

		bool BuildToFile(string[] xmlCardsFilesPath, out string errors);		
	}
}

/*
 * Internal contract for one unit of metadata work, keyed by a string Id. Thumbnail and metadata
 * generation each receive a Set<String> of failed ids. DoPostWork receives another work item and a
 * linked list of work items.
 */
using System;
using System.Collections.Generic;
using Solbenex.Components.Common;

using Wintellect.PowerCollections;

namespace Solbenex.Repository
{
	internal interface IMetadataGeneratorWork
	{
		String Id
		{
			get;
		}

		void
		GenerateThumbnail(
			Set<String> failedIds);

		void
		GenerateMetadata(
			Set<String> failedIds);

		void
		DoPostWork(
			IMetadataGeneratorWork data,
			LinkedList<IMetadataGeneratorWork> dataListToMassage);

		void
		DoNotify(Thumbnail thumbnail);

	}
}

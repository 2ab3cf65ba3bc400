/*
 * Serializable purchase receipt record holding the store name, transaction ID and a payload
 * string.
 */
using System;

namespace ElteVan.Mimicry.Analytics
{
	[Serializable]
	public struct Receipt
	{
		public string Store;

		public string TransactionID;

		public string Payload;
	}
}

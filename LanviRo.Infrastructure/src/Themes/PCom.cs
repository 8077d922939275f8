/*
 * Runs a store purchase as a cancelable command. ExecuteCommand passes the device id, the token
 * given to the constructor and the item's ASIN to ThemeManager.Purchase, and keeps the returned
 * playlist. Three kinds of ThemeManager failure are rethrown as the nested
 * MusicStoreUnknownErrorException, and only a response error also records its code in ErrorCode.
 * Callers read XspfPlaylist or ErrorCode once the command has run.
 */
using System;
using LanviRo.Infrastructure.Properties;

namespace LanviRo.Infrastructure.Themes
{
    /// <summary>
    /// Purchase Command
    /// </summary>
    public class PCom : CancelableCommandBase
    {
        /// <summary>
        /// Set only by the constructor and read only when calling Purchase; unlike the other inputs
        /// it is not exposed as a property.
        /// </summary>
        private readonly String tkn;

        /// <summary>
        /// Purchase Item
        /// </summary>
        public ThemeManager.IStoreItem StoreItem { get; private set; }

        /// <summary>
        /// Device DID
        /// </summary>
        public String Did { get; private set; }

        /// <summary>
        /// Xspf playlist from purchase
        /// </summary>
        public XspfPlaylist XspfPlaylist { get; private set; }

        /// <summary>
        /// Error Code
        /// </summary>
        public String ErrorCode { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public PCom(ThemeManager.IStoreItem storeItem, String did, String t)
        {
            StoreItem = storeItem;
            Did = did;
            tkn = t;
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        protected override void ExecuteCommand()
        {
            try
            {
                // StoreItem must not be null, because its ASIN is read before the call; if
                // Purchase throws, XspfPlaylist is not assigned.
                XspfPlaylist = ThemeManager.Purchase(Did, tkn, StoreItem.ASIN);
            }
            catch (ThemeManager.ResponseErrorException rx)
            {

                // Saved before throwing, so a caller that catches the wrapped exception can still
                // read the store's code.
                ErrorCode = rx.Code;
                // The message is the known-error resource text, a newline, then the store's own
                // message; the original exception is not passed on as the inner exception.
                throw new MusicStoreUnknownErrorException(
                    string.Concat(Resources.MusicStoreKnownError, Environment.NewLine, rx.Message));
            }
            catch (ThemeManager.InvalidResponseException)
            {
                // Both this failure and a missing token use the same generic message and leave
                // ErrorCode unset.
                throw new MusicStoreUnknownErrorException(Resources.MusicStoreUnknownError);
            }
            catch (ThemeManager.MissingTokenException)
            {
                throw new MusicStoreUnknownErrorException(Resources.MusicStoreUnknownError);
            }
        }

        /// <summary>
        /// Unknown error code exception
        /// </summary>
        [Serializable]
        public class MusicStoreUnknownErrorException : Exception
        {
            /// <summary>
            /// Exception Constructor
            /// </summary>
            public MusicStoreUnknownErrorException()
            {
            }

            /// <summary>
            /// Exception Constructor
            /// </summary>
            /// <param name="message"></param>
            public MusicStoreUnknownErrorException(string message)
                : base(message)
            {
            }

            /// <summary>
            /// Exception Constructor
            /// </summary>
            public MusicStoreUnknownErrorException(string message, Exception innerException)
                : base(message, innerException)
            {
            }

            /// <summary>
            /// Exception Constructor
            /// </summary>
            protected MusicStoreUnknownErrorException(System.Runtime.Serialization.SerializationInfo info,
                                               System.Runtime.Serialization.StreamingContext context)
                : base(info, context)
            {
            }
        }
    }
}

/*
 * Base class for components that wrap an object on a remote server through an RPC client.
 * Subclasses implement initialize. terminate acts only once a subclass has set initialized and a
 * valid remoteHandle; it ends the remote transaction between the beforeTerminate and
 * afterTerminate hooks and returns a status tuple instead of throwing. setProperty and
 * onPropertyChanged give subclasses change notification. formatErrorBuffer builds a multi-line
 * message from a translated title and an error buffer.
 */
using PelneRix.Client;
using PelneRix.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;

namespace PelneRix.RemoteComponents
{
    public abstract class RemoteBaseComponent : IRemoteBaseComponentService, INotifyPropertyChanged
    {
        public IRPCClientService client { get; }
        public uint remoteHandle { get; protected set; }
        public string serverClass { get; }
        public string serverContext { get; }
        public bool initialized { get; protected set; }

        public RemoteBaseComponent(IRPCClientService pClient, string pClassname, string pContext)
        {
            client = pClient;
            serverClass = pClassname;
            serverContext = pContext;
        }
        /// <summary>
        /// Returns a success flag and a message, the same tuple shape that terminate uses.
        /// </summary>
        public abstract Task<(bool, string)> initialize();

        protected virtual void beforeTerminate() { }
        protected virtual void afterTerminate() { }

        public async Task<(bool, string)> terminate()
        {
            try
            {
                // On an uninitialized or already terminated component nothing runs and (true, "")
                // is still returned, so a second call does nothing.
                if (initialized && remoteHandle.isValidRemoteHandle())
                {
                    beforeTerminate();
                    await client.transactionTerminate(remoteHandle, -1);
                    // The handle and flag are reset only after the remote call returns, so if it
                    // throws the state is kept and terminate can be retried; afterTerminate is
                    // then skipped, though beforeTerminate already ran.
                    remoteHandle = 0;
                    initialized = false;
                    afterTerminate();
                }
                return (true, "");
            }
            catch (Exception e)
            {
                return (false, e.Message);
            }
        }

        protected bool setProperty<T>(ref T pBackingStore, T pValue, [CallerMemberName] string pPropertyName = "")
        {
            // Setting a value equal to the stored one, such as 5 over 5, raises no event and
            // returns false.
            if (EqualityComparer<T>.Default.Equals(pBackingStore, pValue))
            {
                return false;
            }
            pBackingStore = pValue;
            onPropertyChanged(pPropertyName);
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void onPropertyChanged([CallerMemberName] string pPropertyName = "")
        {
            // The null-conditional call skips raising the event when no handlers are attached.
            PropertyChanged?.Invoke(this,
                new PropertyChangedEventArgs(pPropertyName));
        }

        protected string formatErrorBuffer(string pTitle, Buffer.RPCBuffer pErrorBuffer)
        {
            StringBuilder errorMessage = new StringBuilder(1024);

            errorMessage.AppendLine(Translation.getValueFromResource(pTitle));
            errorMessage.AppendLine();

            // A null or empty buffer gives only the title followed by a blank line.
            if (pErrorBuffer != null &&
                    pErrorBuffer.hasData)
            {
                // Only the buffer's current record is read, with one line per value.
                foreach (var value in pErrorBuffer.currentRecord)
                {
                    errorMessage.AppendLine(value.asString);
                }
            }

            return errorMessage.ToString();
        }

        protected string formatErrorBuffer(string pTitle,
                Buffer.RPCBuffer pErrorBuffer,
                params object[] pArgs)
        {
            StringBuilder errorMessage = new StringBuilder(1024);

            // This overload differs from the one above only in passing pArgs to the title lookup.
            errorMessage.AppendLine(Translation.getValueFromResource(pTitle, pArgs));
            errorMessage.AppendLine();

            if (pErrorBuffer != null &&
                    pErrorBuffer.hasData)
            {
                foreach (var value in pErrorBuffer.currentRecord)
                {
                    errorMessage.AppendLine(value.asString);
                }
            }

            return errorMessage.ToString();
        }
    }
}

/*
 * Drives an Intermet 3050A receiver over a serial port. The constructor asks for a COM port, opens
 * it at 115200 baud, sends setup commands and starts a polling thread. Every exchange is a framed
 * request from SendMessage followed by a blocking ReceiveResponse, and each caller holds the
 * serialPort1 lock around the pair, so the polling thread and frequency changes from the control
 * form never interleave. The thread alternately reads signal strength for the form and data bytes
 * for an iMet1 byte processor. Protocol errors trigger a full re-setup, and StopReceiver cancels
 * the thread, closes the port and closes the form.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace SkySonde_Server.Intermet3050A
{
    internal class Intermet3050AReceiver
    {
        /// <summary>
        /// Decodes the received data stream. The polling thread feeds it the bytes taken from each
        /// RD? reply.
        /// </summary>
        private RadiosondeByteProcessing.ByteProcessorBase byteProcessor;
        /// <summary>
        /// Created once and kept, because it is also the lock object for every request/response
        /// exchange.
        /// </summary>
        private SerialPort serialPort1;
        /// <summary>
        /// The polling thread. ConnectAndStartReceiver starts it and throws if one already exists.
        /// </summary>
        private Thread thread;
        // We can receive and display current signal strength if this control form is launched
        private readonly Intermet3050AControlForm controlForm = null;


        /// <summary>
        /// Setup and error paths call this without a null check, so the status callback passed to
        /// the constructor must be non-null.
        /// </summary>
        public UsefulDelegates.ReportMessageDelegate ReportStatus { get; set; } = null;
        public UsefulDelegates.ReportMessageDelegate ReportError { get; set; } = null;

        /// <summary>
        /// The loop checks this only at the top of each pass, so a pass already running finishes
        /// before the thread stops.
        /// </summary>
        private readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        /* Called from master thread */
        public Intermet3050AReceiver(IWin32Window parent, UsefulDelegates.PacketReceivedDelegate packetReceived, UsefulDelegates.ReportMessageDelegate reportStatusCallback, UsefulDelegates.ReportMessageDelegate reportErrorCallback)
        {
            // Packets and status from the decoded bytes go straight to the callbacks passed in
            // here.
            byteProcessor = new RadiosondeByteProcessing.iMet1ByteProcessor(packetReceived, reportStatusCallback, reportErrorCallback);
            ReportStatus = reportStatusCallback;            

            // Use the COM port setup dialog:
            Intermet3050ASetupDialog setupDialog = new Intermet3050ASetupDialog();
            // Any result other than OK aborts construction before a port is opened.
            if (setupDialog.ShowDialog(parent) != DialogResult.OK)
            {
                throw new Exception("Intermet 3050A setup cancelled");
            }
            // The polling thread is already running when this returns. If setup fails, the port is
            // closed and the exception leaves the constructor.
            ConnectAndStartReceiver(setupDialog.COMPort);
            //if the controlForm is not available then create one
            if(controlForm == null)
            {
                // The polling thread reaches controlForm through ?., so signal readings that come
                // in before this assignment are dropped.
                controlForm = new Intermet3050AControlForm();
                // The form's frequency callback goes through the locked wrapper, because it runs
                // while the polling thread may be using the port.
                controlForm.SetFrequency = new Intermet3050AControlForm.SetFrequencyDelegate(SetFrequencyMHzThreadSafe);
            }


            // Shown modeless and owned by the parent window; StopReceiver closes it.
            controlForm.Show(parent);

        }

        /// <summary>
        /// Frames a command as 0x02, 'R', the complement of 'R', '0', a two-byte length, the
        /// payload bytes and an XOR checksum of the payload only. Example: "RQ?" is sent as 02 52
        /// AD 30 03 00 52 51 3F 3C, because 0x52^0x51^0x3F = 0x3C. Pending input is discarded first
        /// so that leftover reply bytes cannot be read as the next response.
        /// </summary>
        private void SendMessage(string command)
        {
            // Commands must be 1 to 1000 characters long. Anything else throws the protocol
            // exception before any byte is written.
            if(command.Length > 0 && command.Length <= 1000)
            {
                //clear the result buffer
                serialPort1.DiscardInBuffer();

                //holds the string
                List<byte> MessageBytes = new List<byte>();
                //start of header
                MessageBytes.Add(0x02);
                //'R'
                byte thisByte = (byte) 'R';
                MessageBytes.Add(thisByte);
                //complement
                thisByte = (byte)~thisByte;
                // The cast flips all eight bits: 0x52 becomes 0xAD.
                MessageBytes.Add(thisByte);
                // '0'
                thisByte = (byte)'0';
                MessageBytes.Add(thisByte);

                //MessageBytes now contains 4 bytes: 0x02, 'R', ~'R', '0'

                byte[] message_length_bytes = BitConverter.GetBytes(command.Length);
                // On little-endian Windows, index 0 is the low byte, so the length is sent low
                // byte first. This matches how ReceiveResponse reads lengths.
                MessageBytes.Add(message_length_bytes[0]);
                MessageBytes.Add(message_length_bytes[1]);

                //compute a check variable
                byte thisChecksum = 0;

                //Add the command
                //MessageBytes now contains 6 bytes: 0x02, 'R', ~'R', '0', length
                // Each char is sent as a single byte, so the command has to be ASCII.
                foreach (char c in command)
                {
                    //checksum is simply XOR of all bytes
                    thisChecksum = (byte) (thisChecksum ^ c);
                    MessageBytes.Add((byte)c);
                }

                // Add checksum
                //MessageBytes now contains 0x02, 'R', ~'R', '0', length, payload, checksum
                MessageBytes.Add(thisChecksum);

                byte[] fullMessage = MessageBytes.ToArray();

                // Blocks for up to WriteTimeout (1 s) and throws TimeoutException if the write
                // cannot finish. That is not the protocol exception, so the loop only reports it.
                serialPort1.Write(fullMessage, 0, fullMessage.Length);
            }
            else
            {
                throw new Intermet3050AException("Invalid command to send");
            }
                
        }

        // Returns message text payload.
        private byte[] ReceiveResponse()
        {
            // Polls every 100 ms and gives up after 10 tries, about 1 s, once for the header and
            // once more for the body.
            int timeout = 0;
            
            // The reply header mirrors the request with the addresses swapped: 0x02, '0' (0x30),
            // its complement 0xCF, 'R' (0x52), then a two-byte length.
            while (serialPort1.BytesToRead < 6)
            {
                Thread.Sleep(100);
                if (++timeout >= 10)
                {
                    throw new Intermet3050AException("Timeout waiting for receiver response bytes (initial)");
                }
            }
            byte[] responseHeaderBytes = new byte[6];
            // Any short read counts as a protocol error, which leads the polling loop to a full
            // re-setup.
            int byteCount = serialPort1.Read(responseHeaderBytes, 0, 6);
            if (byteCount != 6)
            {
                throw new Intermet3050AException("Wrong number of iMet 3050A response header bytes received: " + byteCount.ToString());
            }

            if (responseHeaderBytes[0] != 0x02)
            {
                throw new Intermet3050AException("Invalid iMet 3050A response (first char != 0x02)");
            }
            if (responseHeaderBytes[1] != 0x30)
            {
                throw new Intermet3050AException("Invalid iMet 3050A response ('O' target address 1)");
            }
            if (responseHeaderBytes[2] != 0xCF)
            {
                throw new Intermet3050AException("Invalid iMet 3050A response (target address 2)");
            }
            if (responseHeaderBytes[3] != 0x52)
            {
                throw new Intermet3050AException("Invalid iMet 3050A response ('O' target address 1)");
            }

            // The length is little-endian: byte 4 is the low byte. Bytes 0x0A, 0x00 give 10, and
            // 0x00, 0x01 give 256.
            int payloadLengthBytes = responseHeaderBytes[5] << 8 | responseHeaderBytes[4];

            timeout = 0;
            // Waits only for the payload. The checksum byte after it is read with ReadByte, which
            // blocks for up to ReadTimeout (1 s) and throws TimeoutException if the byte never
            // arrives.
            while (serialPort1.BytesToRead < payloadLengthBytes)
            {
                Thread.Sleep(100);
                if (++timeout >= 10)
                {
                    throw new Intermet3050AException("Timeout waiting for receiver response bytes (body)");
                }
            }
            byte[] responseMessageBytes = new byte[payloadLengthBytes];
            byteCount = serialPort1.Read(responseMessageBytes, 0, payloadLengthBytes);
            if (byteCount != payloadLengthBytes)
            {
                throw new Intermet3050AException("Wrong number of iMet 3050A response message bytes received");
            }

            byte receivedChecksum = (byte) serialPort1.ReadByte();
            // XOR over the payload only, as in SendMessage; the header is not covered. An empty
            // payload gives 0, so it needs a zero checksum byte.
            int thisChecksum = 0;
            foreach (byte b in responseMessageBytes)
            {
                thisChecksum = thisChecksum ^ b;
            }

            if (thisChecksum != receivedChecksum)
            {
                throw new Intermet3050AException("Checksum mismatch on 3050A received packet");
            }

            // Returns only the payload. Callers decode it as ASCII text or, for RD?, as a prefix
            // followed by raw data bytes.
            return responseMessageBytes;
        }

        
        private void ConnectAndStartReceiver(string portName)
        {            
            // Assigned only here when still null, so the lock object is never replaced while
            // another thread may hold it.
            if (serialPort1 == null)
            {
                serialPort1 = new SerialPort();
            }

            // Held for the whole open and setup sequence. The polling thread starts only after the
            // lock is released, so setup cannot overlap with polling.
            lock (serialPort1)
            {
                // Connect to the receiver
                if (serialPort1.IsOpen)
                {
                    serialPort1.Close();
                }
                serialPort1.PortName = portName;
                // 8 data bits, no parity, one stop bit. The 1 s timeouts bound each blocking Read,
                // ReadByte and Write.
                serialPort1.BaudRate = 115200;
                serialPort1.DataBits = 8;
                serialPort1.StopBits = StopBits.One;
                serialPort1.Parity = Parity.None;

                serialPort1.ReadTimeout = 1000;
                serialPort1.WriteTimeout = 1000;
                serialPort1.Open(); // Throws an exception if it fails

                // Saved after Open succeeds but before setup, so a port whose setup commands fail
                // is still remembered.
                Properties.Settings.Default.intermet3050AReceiverPort = portName;
                Properties.Settings.Default.Save();

                ReportStatus($"3050A Connected to {serialPort1.PortName}");

                try
                {
                    SendSetupCommands();
                }
                catch
                {
                    // The constructor fails with this, leaving no instance to close the port later
                    serialPort1.Close();
                    // Rethrows the original exception. The thread field stays unset, so no polling
                    // starts.
                    throw;
                }
            }

            // Start receive thread:
            if (thread != null)
            {
                throw new Exception("Unexpected previous thread present in 3050A receiver code");
            }

            thread = new Thread(ReceiverThreadMethod);
            // The thread is not marked as a background thread, so it keeps the process alive until
            // StopReceiver cancels it.
            thread.Start();
        }

        /// <summary>
        /// Needs the serialPort1 lock held, and both callers hold it. Each command waits for its
        /// reply before the next is sent, so any failed or late reply stops the sequence at that
        /// point.
        /// </summary>
        private void SendSetupCommands()
        {
            SendMessage("IRTM=1");
            ReportStatus("Setting test mode");
            byte[] response = ReceiveResponse();
            // Reply payloads are shown as ASCII text through ReportStatus.
            string rsp = Encoding.ASCII.GetString(response);
            ReportStatus(rsp);



            SendMessage("CRS=B");
            ReportStatus("Setting Bell 202 decoding");
            response = ReceiveResponse();
            rsp = Encoding.ASCII.GetString(response);
            ReportStatus(rsp);

            SendMessage("CRSB=1200");
            ReportStatus("Setting 1200 baud for incoming packets");
            response = ReceiveResponse();
            rsp = Encoding.ASCII.GetString(response);
            ReportStatus(rsp);

            SendMessage("CRCT=-105");
            ReportStatus("Setting AFC threshold to -105dBm");
            response = ReceiveResponse();
            rsp = Encoding.ASCII.GetString(response);
            ReportStatus(rsp);

            //get the frequency
            double frequencyMHz = Properties.Settings.Default.intermet3050AFrequencyMHz;
            // A stored value outside 400 to 406 MHz, including 0, falls back to 402 MHz.
            if(frequencyMHz < 400 || frequencyMHz > 406)
            {
                ReportStatus("No previously-stored frequency found, using default of 402 MHz");
                frequencyMHz = 402.0;
            }
            
            // Called directly because the caller already holds the port lock.
            SetFrequencyMHz(frequencyMHz);         

        }

        /// <summary>
        /// Takes the port lock, so a frequency change waits until the polling thread leaves its
        /// locked section. Exceptions from the exchange or the range check go back to the caller.
        /// </summary>
        private void SetFrequencyMHzThreadSafe(double frequencyMHz)
        {
            lock(serialPort1)
            {
                SetFrequencyMHz(frequencyMHz);
            }
        }

        private void SetFrequencyMHz(double frequencyMHz)
        {
            //disable AFC
            SendMessage("RA=0");
            ReportStatus("Disabling AFC temporarily to adjust frequency");
            byte[] response = ReceiveResponse();
            string rsp = Encoding.ASCII.GetString(response);
            ReportStatus(rsp);

            // Example: 403.5 MHz rounds to 403500000 Hz and is sent as "RF=403500000". A value
            // outside the range throws a plain Exception, which the polling loop reports but does
            // not answer with a re-setup.
            int receiveFrequencyHz = (int)Math.Round(frequencyMHz * 1000000.0,0);
            if(receiveFrequencyHz < 400000000 || receiveFrequencyHz > 406000000)
            {
                throw new System.Exception("Invalid frequency: " + receiveFrequencyHz.ToString());
            }

            SendMessage(String.Format("RF={0:d}", receiveFrequencyHz));
            ReportStatus("Setting frequency to " + receiveFrequencyHz.ToString() + " Hz");
            response = ReceiveResponse();
            rsp = Encoding.ASCII.GetString(response);
            ReportStatus(rsp);

            SendMessage("RA=1");
            ReportStatus("Enabling AFC");
            response = ReceiveResponse();
            rsp = Encoding.ASCII.GetString(response);
            ReportStatus(rsp);

            //store it
            Properties.Settings.Default.intermet3050AFrequencyMHz = frequencyMHz;

            
        }


        /* Called from thread */
        private void ReceiverThreadMethod()
        {
            // Catches anything that escapes the per-pass handlers and ends the thread.
            try
            {
                // Each pass is one RQ? and one RD? exchange under the lock, with 1 s of sleeps in
                // total.
                while (!cancellationTokenSource.IsCancellationRequested)
                {
                    try
                    {
                        // The lock is held across both exchanges and the sleeps between them, so a
                        // frequency change can only run during the 100 ms gap after release.
                        lock (serialPort1)
                        {
                            SendMessage("RQ?");
                            byte[] rq = ReceiveResponse();
                            string rqString = Encoding.ASCII.GetString(rq);
                            // A reply such as "A=-87.5" yields -87.5. Replies without exactly one
                            // '=' or with a value that does not parse in the current culture are
                            // skipped.
                            string[] keyValues = rqString.Split('=');
                            float signalStrengthdBm;
                            if (keyValues.Length == 2)
                            {
                                if (float.TryParse(keyValues[1], out signalStrengthdBm))
                                {
                                    //update the form
                                    controlForm?.SetSignalStrength(signalStrengthdBm);
                                }
                            }

                            Thread.Sleep(500);

                            SendMessage("RD?");
                            byte[] rd = ReceiveResponse();
                            // Accepts only replies that start with 'R', 'D', '='. A reply made of
                            // just those three bytes carries no data.
                            if (rd.Length > 2 && rd[0] == 0x52 && rd[1] == 0x44 && rd[2] == 0x3D)
                            {
                                //remove the intial bytes
                                List<byte> msg = new List<byte>(rd);
                                msg.RemoveRange(0, 3);
                                //decode each bye
                                foreach (byte b in msg)
                                {
                                    // Each byte is handed over on this thread while it still holds
                                    // the port lock.
                                    byteProcessor.ProcessByte(b);
                                }


                            }

                            // Wait a bit before next send
                            Thread.Sleep(400);
                        }
                    }
                    catch(Intermet3050AException e)
                    {
                        // ReceiveResponse and SendMessage raise this type for timeouts, bad
                        // headers, short reads and checksum mismatches.
                        ReportStatus("Intermet 3050A communication error, will try and resume: " + e.Message);
                        ErrorStatusHandler.ReportStatus("Intermet 3050A communication error, will try and resume: " + e.ToString());
                        // Protocol errors trigger a full re-setup, under the lock like every
                        // exchange. If that also fails, the next pass tries again.
                        try
                        {
                            lock (serialPort1)
                            {
                                // Repeats the whole setup, including the frequency. The next pass
                                // polls again whether or not this succeeds.
                                SendSetupCommands();
                            }
                        }
                        catch (Exception setupException)
                        {
                            ReportStatus("Intermet 3050A setup failed, will try again: " + setupException.Message);
                        }
                    }
                    catch (Exception e)
                    {
                        // Other exceptions, such as serial timeouts or I/O errors, are only
                        // reported. No re-setup is attempted.
                        ReportStatus("Intermet 3050A error: " + e.Message);
                        ErrorStatusHandler.ReportStatus("Intermet 3050A communication error: " + e.ToString());
                    }

                    
                    // Pause a bit before trying again
                    Thread.Sleep(100);
                }

                // Reached when cancellation is seen at the top of the loop.
                ErrorStatusHandler.ReportStatus("3050A thread stopping");
                ReportStatus?.Invoke("3050A thread stopping");
            }
            catch (OperationCanceledException)
            {
                ErrorStatusHandler.ReportStatus("3050A thread received cancellation exception and is exiting");
            }
            catch (Exception ex)
            {
                // An exception that gets here ends polling for good; nothing restarts the thread.
                ReportStatus?.Invoke("3050A receiver critical error: " + ex.Message);
                ErrorStatusHandler.ReportError("Critical error in 3050A receiver thread: " + ex.ToString());
            }
        }

        /* Called from master thread */
        public void StopReceiver()
        {

            // Stop Thread:
            if (cancellationTokenSource != null && thread != null)
            {
                cancellationTokenSource.Cancel();
                if (thread.IsAlive)
                {
                    // Returns after 3 s even if the thread is still inside a pass.
                    thread.Join(3000); // Hopefully instant
                }
            }

            if (serialPort1 != null)
            {
                // Waits until the polling thread leaves its locked section, so the port is not
                // closed mid-exchange even if Join timed out.
                lock (serialPort1)
                {
                    if (serialPort1.IsOpen)
                    {
                        serialPort1.Close(); // Stop Receiving Device
                    }
                }
            }

            // Assigned in the constructor, so it is non-null for any constructed instance.
            controlForm.Close();
        }


        // Used for errors in the serial protocol parsing
        private class Intermet3050AException : Exception
        {
            /// <summary>
            /// The polling loop catches this type to choose a full re-setup. Other exceptions are
            /// only reported.
            /// </summary>
            public Intermet3050AException(string message) : base("Intermet 3050A Exception: " + message)
            {
            }
        }
    }
}

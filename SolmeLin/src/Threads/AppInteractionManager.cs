  /*
   * Links several running instances of the application on one machine through a single named pipe,
   * with one instance acting as hub and the rest as its clients. At startup an instance tries for
   * one second to connect as a client and becomes the hub when that fails. The hub gives each
   * connecting client a random odd id and sends every client the id list, which includes a
   * successor id that takes over when the hub closes. Reads and writes run as chained asynchronous
   * callbacks, and each stream keeps one write in flight while later messages wait in a queue.
   * Simulated serial data and Modbus tables go from a client to the hub, which looks up its port
   * link table and either applies them locally or forwards them to the linked instance; replies
   * travel back along the reverse link.
   */
  using System;
  using System.Collections.Generic;
  using System.IO.Pipes;
  using SolmeLin.Core.Simulate;
  using SolmeLin.Shell.Models;
  using SolmeLin.Utility;
  using System.Linq;
  
  namespace SolmeLin.Threads
  {
      public class AppInteractionManager
      {
          /// <summary>
          /// Every instance uses this same pipe name, which is how a new instance finds an existing
          /// hub.
          /// </summary>
          private const string PipeName = "SolmeLin_NamedPipe";
          private InteractionFacade ifparent;
          private Random random;
          
          /// <summary>
          /// Ids are odd random numbers, so 0 never names an app; 0 is used for "unset" and as the
          /// "no specific target" value of Post.
          /// </summary>
          private uint appid;
          /// <summary>
          /// Hub's id. On the hub it equals appid; on a client it is taken from the last
          /// PostAppIDSummaries message.
          /// </summary>
          private uint serverid;
          /// <summary>
          /// Id of the client that becomes the new hub when the hub sends CloseApp. It is the first
          /// client to connect, and it is replaced by the first remaining id when that client
          /// leaves; Relink compares it with appid.
          /// </summary>
          private uint inheritserverid;
          /// <summary>
          /// On the hub these are the ids it handed out; on a client the list is replaced wholesale
          /// by each PostAppIDSummaries.
          /// </summary>
          private List<uint> clientids;
          /// <summary>
          /// Filled only on the hub: one entry per connected client, each with its own stream,
          /// buffers, write flag and write queue.
          /// </summary>
          private List<ClientInfo> clientinfos;
          
          private bool isserver;
          /// <summary>
          /// Listening pipe instance waiting for the next client; after a connection it is handed
          /// to a ClientInfo and replaced by a fresh instance.
          /// </summary>
          private NamedPipeServerStream smserver;
          private IAsyncResult iarcon;
          
          private bool isclient;
          private NamedPipeClientStream smclient;
          /// <summary>
          /// Single buffers for the client stream: one read is pending at a time, and the writing
          /// flag keeps a second write from reusing bufout while one is in flight.
          /// </summary>
          private byte[] bufin;
          private byte[] bufout;
          
          /// <summary>
          /// Collected snapshots of each instance: filled on the hub by SendAppInfo replies,
          /// replaced on a client by PostAppInfos.
          /// </summary>
          private List<AppInteractionInfo> appinfos;
          /// <summary>
          /// Raised from pipe callback threads after each message is handled or written; the empty
          /// delegates let them be raised without a null check.
          /// </summary>
          public event AppInteractionEventHandler Read = delegate { };
          public event AppInteractionEventHandler Writed = delegate { };
  
  		/// <summary>
  		/// One directed route for simulated port traffic: data leaving port SCOMID of app SID is
  		/// delivered to port TCOMID of app TID. The hub stores both directions for each link.
  		/// </summary>
  		public class Simu_COMLinker
  		{
  			private uint sid;
  			private int scid;
  			private uint tid;
  			private int tcid;
  			
  			public uint SID { get { return sid; } }
  			public int SCOMID { get { return scid; } }
  			
  			public uint TID { get { return tid; } }
  			public int TCOMID { get { return tcid; } }
  			
  			public Simu_COMLinker(uint _sid, int _scid, uint _tid, int _tcid)
  			{
  				sid = _sid;
  				scid = _scid;
  				tid = _tid;
  				tcid = _tcid;
  			}
  		}
  		
  		/// <summary>
  		/// Routing table used only on the hub; Initialize clears it, so links do not survive a
  		/// relink.
  		/// </summary>
  		private List<Simu_COMLinker> comlinkers;
  		
          public InteractionFacade IFParent { get { return ifparent; } }
          public uint AppID { get{ return appid; } }
          public uint ServerID { get{ return serverid; } }
          public uint InheritServerID { get { return inheritserverid; } }
          public IEnumerable<uint> ClientIDs { get { return clientids; } }
          public IEnumerable<ClientInfo> ClientInfos { get { return clientinfos; } }
          
          public bool IsServer { get { return isserver; } }
          public bool IsClient { get { return isclient; } }
          
          public IEnumerable<AppInteractionInfo> AppInfos { get { return appinfos; } }
          
          public AppInteractionManager(InteractionFacade _ifparent)
          {
              ifparent = _ifparent;
              // Seeded from the current millisecond (0 to 999); ClientConnected still checks each
              // new id against the ids already in use.
              random = new Random(DateTime.Now.Millisecond);
              
              isserver = false;
              isclient = false;
              
              reading = false;
              writing = false;
              // Both buffers match the 10000-byte in and out buffers given to the server pipe.
              bufin = new byte[10000];
              bufout = new byte[10000];
              
              appinfos = new List<AppInteractionInfo>();
              
              writequeue = new Queue<AppInteractionMessage>();
              
              // Lets the hub forward the gathered infos to the requesting client once the last
              // reply arrives.
              ReceiveAllAppInfos += OnReceiveAllAppInfos;
              
              // Link can block for up to a second in the client connect attempt, so it runs on a
              // pool thread and the constructor returns at once; both role flags stay false until
              // Link finishes.
              System.Threading.Tasks.Task.Factory.StartNew(() =>
                  {
                      Link();
                  }
              );
          }
          
          public void Initialize()
          {
              isserver = false;
              isclient = false;
              
              if(smclient != null)
              {
                  smclient.Close();
                  smclient = null;
              }
              
              if(smserver != null)
              {
                  smserver.Close();
                  smserver = null;
              }
              
              if(clientinfos != null)
              {
              	foreach(var v in clientinfos)
              		v.Dispose();
              }
              
              appid = 0;
              inheritserverid = 0;
              
              clientids = new List<uint>();
              clientinfos = new List<ClientInfo>();
              
              comlinkers = new List<Simu_COMLinker>();
          }
          
          private void Link()
          {
              // The client role is tried first, so only an instance that finds no hub within a
              // second becomes the hub.
              Initialize();
              CreateClient();
              if( !isclient )
                  CreateServer();
          }
          
          private void Relink()
          {
              // Called when the hub announces CloseApp. The successor named by the hub becomes the
              // new hub, and every other client reconnects, waiting without a timeout until the
              // successor listens. Example: with clients 7 and 9 and inheritserverid 7, app 7
              // creates a server while app 9 blocks in RecreateClient until it connects to app 7.
              if( appid !=0 && inheritserverid != 0 && appid == inheritserverid )
              {
                  Initialize();
                  CreateServer();
              }
              else
              {
                  Initialize();
                  RecreateClient();
              }
          }
          
          private void CreateServer()
          {
              // Up to 16 pipe instances may exist at once; message mode keeps each write a
              // separate message for ReadData.
              smserver = new NamedPipeServerStream(PipeName, PipeDirection.InOut, 16, PipeTransmissionMode.Message, PipeOptions.WriteThrough | PipeOptions.Asynchronous, 10000, 10000);
              // The callback runs once per connection, and ClientConnected starts the next wait
              // itself.
              iarcon = smserver.BeginWaitForConnection(ClientConnected, smserver);
              
              isserver = true;
              // The OR with 1 forces an odd, nonzero id: Next() returning 42 gives 43, and 43
              // stays 43.
              appid = (uint)(random.Next() | 1);
              serverid = appid;
          }
          
          private void CreateClient()
          {
              smclient = new NamedPipeClientStream(".", PipeName, PipeDirection.InOut, PipeOptions.WriteThrough | PipeOptions.Asynchronous);
              try
              {
                  // Waits at most 1000 ms for a hub. A timeout is swallowed and shows up as
                  // IsConnected being false, which makes Link create the server.
                  smclient.Connect(1000);
              }
              catch(System.Exception)
              {
              }
              
              isclient = smclient.IsConnected;
              if(isclient)
              {
              	reading = true;
                  smclient.BeginRead(bufin, 0, bufin.Length, ReadMessage, smclient);
              }
          }
          
          private void RecreateClient()
          {
              smclient = new NamedPipeClientStream(".", PipeName, PipeDirection.InOut, PipeOptions.WriteThrough | PipeOptions.Asynchronous);
              // There is no timeout because the successor may still be creating its server, and
              // this call waits until it does.
              smclient.Connect();
              
              isclient = smclient.IsConnected;
              if(isclient)
              {
              	reading = true;
                  smclient.BeginRead(bufin, 0, bufin.Length, ReadMessage, smclient);
              }
          }
          
          /// <summary>
          /// Builds the message a type needs from the current state and sends it; PostAppInfos and
          /// any other type send nothing here.
          /// </summary>
          public void Post(AppInteractionMessage.Types type)
          {
              switch(type)
              {
              case AppInteractionMessage.Types.PostAppIDSummaries:
                  // Each client gets its own copy, with itself as the last argument, which the
                  // client stores as its appid; the loop runs over a snapshot of the id list.
                  foreach(var k in clientids.ToArray())
                      Post(new AppInteractionMessage(appid, AppInteractionMessage.Types.PostAppIDSummaries, serverid, clientids.ToArray(), inheritserverid, k), k);
                  break;
              case AppInteractionMessage.Types.CloseApp:
                  Post(new AppInteractionMessage(appid, AppInteractionMessage.Types.CloseApp, appid));
                  break;
              case AppInteractionMessage.Types.RequireAppInfos:
                  // Starts a new collection round. On the hub its own info counts as the first
                  // reply, and with no clients the round ends at once.
                  appinfos.Clear();
                  if(isserver)
                  {
                      appinfos.Add(GetLocalAppInfo());
                      if(ClientInfos.Count() == 0)
                      {
                          ReceiveAllAppInfos(this, new System.Windows.RoutedEventArgs());
                          break;
                      }
                  }
                  // On a client this asks the hub; on the hub it goes to every client, and each
                  // client answers with SendAppInfo.
                  Post(new AppInteractionMessage(appid, AppInteractionMessage.Types.RequireAppInfos, appid));
                  break;
              case AppInteractionMessage.Types.PostAppInfos:
                  break;
              default:
                  break;
              }
          }
          
          /// <summary>
          /// A client can only reach the hub: target 0 or serverid is sent, and any other target is
          /// dropped. The hub sends to every live client when target is 0, or only to the client
          /// whose AppID matches. If a write is already in flight on that stream, the message waits
          /// in its queue until WriteMessage sends it.
          /// </summary>
          public void Post(AppInteractionMessage msg, uint target = 0)
          {
              int outlen = 0;
              if(isclient && smclient != null && smclient.IsConnected )
              {
                  if( target == 0 || target == serverid )
                  {
                      // bufout is reused, so a second BeginWrite must not start until WriteMessage
                      // clears the flag.
                      if(!writing)
                      {
                          writing = true;
                          msg.WriteData(bufout, ref outlen);
                          // The state pairs the stream with the message, so WriteMessage can tell
                          // this path from a per-client one and can report the message.
                          smclient.BeginWrite(bufout, 0, outlen, WriteMessage, new object[]{smclient, msg});
                      }
                      else
                          writequeue.Enqueue(msg);
                  }
              }
              else if( isserver )
              {
              	// dispose server
              	if( msg.Type == AppInteractionMessage.Types.CloseApp )
              	{
              		// Closing the listening instance makes ClientConnected return early, so no
              		// further client is accepted once the hub announces its close.
              		if( smserver != null )
              		{
              			smserver.Close();
              			smserver = null;
              		}
              	}
              	
                  // Sends over a snapshot of the client list, so removals made meanwhile do not
                  // disturb the loop.
                  foreach(var cli in ClientInfos.ToArray())
                  {
                      if( !cli.IsDisposed )
                      {
                          if( target == 0 || target == cli.AppID )
                          {
                              if(!cli.Writing)
                              {
                                  cli.Writing = true;
                                  msg.WriteData(cli.BufOut, ref outlen);
                                  cli.Stream.BeginWrite(cli.BufOut, 0, outlen, WriteMessage, new object[]{cli, msg});
                              }
                              else
                                  cli.WriteQuene.Enqueue(msg);
                          }
                      }
                  }
              }
          }
          
          /// <summary>
          /// Describes this instance for the app info collection: project name, ladder mode and the
          /// setup of both serial ports, numbered 0 for 232 and 1 for 485. Without a project, both
          /// ports are reported as Free with no usage and zeroed settings.
          /// </summary>
          public AppInteractionInfo GetLocalAppInfo()
          {
              var prjname = "";
              var ladtype = LadderModes.SERIAL;
              var version = App.Version_App;
              
              AppInteractionInfo.COMInfo c232, c485;
              var node = new byte[4];
                
              
              if(IFParent.MDProj != null)
              {
                  var prj = IFParent.MDProj;
                  var prjpara = prj.PARAProj;
                  
                  var c232_para = prjpara.PARACom232;
                  var c485_para = prjpara.PARACom485;
                  
                  prjname = prj.ProjName;
                  ladtype = prj.LadderMode;
                  
                  // In monitor mode the 232 port is reported as a monitor port instead of by its
                  // simulation occupancy.
                  if( ladtype == Shell.Models.LadderModes.MONITOR )
                  {
                      c232 = new AppInteractionInfo.COMInfo(0,
                                                            AppInteractionInfo.COMInfo.Types.Monitor,
                                                            AppInteractionInfo.COMInfo.Usages.Monitor,
                                                            "",
                                                            c232_para.BaudRateIndex,
                                                            c232_para.DataBitIndex,
                                                            c232_para.StopBitIndex,
                                                            c232_para.CheckCodeIndex,
                                                            c232_para.Timeout);
                  }
                  else
                  {
                      c232 = new AppInteractionInfo.COMInfo(0,
                                                            IFParent.MNGSimu.MNGCOM232.OccupyType,
                                                            AppInteractionInfo.COMInfo.Convert(c232_para.ComType),
                                                            "",
                                                            c232_para.BaudRateIndex,
                                                            c232_para.DataBitIndex,
                                                            c232_para.StopBitIndex,
                                                            c232_para.CheckCodeIndex,
                                                            c232_para.Timeout);
                  }
                  
                  c485 = new AppInteractionInfo.COMInfo(1,
                                                        IFParent.MNGSimu.MNGCOM485.OccupyType,
                                                        AppInteractionInfo.COMInfo.Convert(c485_para.ComType),
                                                        "",
                                                        c485_para.BaudRateIndex,
                                                        c485_para.DataBitIndex,
                                                        c485_para.StopBitIndex,
                                                        c485_para.CheckCodeIndex,
                                                        c485_para.Timeout);
              }
              else
              {
                  c232 = new AppInteractionInfo.COMInfo(0,
                                                        AppInteractionInfo.COMInfo.Types.Free,
                                                        AppInteractionInfo.COMInfo.Usages.Null,
                                                        "", 0,0,0,0,0);
                  c485 = new AppInteractionInfo.COMInfo(1,
                                                        AppInteractionInfo.COMInfo.Types.Free,
                                                        AppInteractionInfo.COMInfo.Usages.Null,
                                                        "", 0,0,0,0,0);
              }
              
              return new AppInteractionInfo(appid, version, prjname, ladtype, c232, c485, node);
          }
  
  		public IEnumerable<Simu_COMLinker> Simu_COMLinkers { get { return comlinkers; } }
  		/// <summary>
  		/// On the hub, stores the link in both directions so that sends from either end reach the
  		/// other. A client instead asks the hub with Simu_RequireCOM, and the hub's ReadMessage
  		/// calls back into this method. Building the same link twice stores two entries.
  		/// </summary>
  		public void Simu_BuildCOMLinker(uint sid, int scid, uint tid, int tcid)
  		{
  			if( isserver )
  			{
  				comlinkers.Add(new Simu_COMLinker(sid, scid, tid, tcid));
  				comlinkers.Add(new Simu_COMLinker(tid, tcid, sid, scid));
  			}
  			else if( isclient )
  				Post(new AppInteractionMessage(AppID, AppInteractionMessage.Types.Simu_RequireCOM, sid, scid, tid, tcid));
  		}
  		
  		/// <summary>
  		/// Trace for a link A0↔B1 closed from A port 0: the A0→B1 entry is removed, the recursive
  		/// call removes B1→A0, and its own recursion finds nothing. Each level then frees or
  		/// notifies the target of the entry it removed, so B port 1 and A port 0 both end up free.
  		/// A client only forwards the request to the hub.
  		/// </summary>
  		public void Simu_CloseCOM(uint sid, int scid)
  		{
  			if( isserver )
  			{
  				var cl = comlinkers.FirstOrDefault(cl2=>cl2.SID==sid && cl2.SCOMID==scid);
  				if( cl != null )
  				{
  					comlinkers.Remove(cl);
  					Simu_CloseCOM(cl.TID, cl.TCOMID);
  					// The far end is told its port was released, so it can mark its simulated port
  					// as free. When the far end is the hub itself, it frees its own port here.
  					if( cl.TID == appid )
  						FreeSimuCOM(cl.TCOMID);
  					else
  						Post(new AppInteractionMessage(AppID, AppInteractionMessage.Types.Simu_CloseCOM, cl.TID, cl.TCOMID), cl.TID);
  				}
  			}
  			else if( isclient )
  				Post(new AppInteractionMessage(AppID, AppInteractionMessage.Types.Simu_CloseCOM, sid, scid));
  		}
  		
  		/// <summary>
  		/// 释放本地的仿真串口（0为232口，1为485口）
  		/// </summary>
  		private void FreeSimuCOM(int comid)
  		{
  			// A comid other than 0 or 1 leaves both ports unchanged.
  			if( comid == 0 )
  				IFParent.MNGSimu.MNGCOM232.OccupyType = AppInteractionInfo.COMInfo.Types.Free;
  			if( comid == 1 )
  				IFParent.MNGSimu.MNGCOM485.OccupyType = AppInteractionInfo.COMInfo.Types.Free;
  		}
  		
  		/// <summary>
  		/// Pulls pending bytes from the local simulated port and routes them along its links as
  		/// coming from this app; COM_SendFinish is called only when some bytes were sent.
  		/// </summary>
  		public void Simu_ReadCOM(int comid)
  		{
  			var data = SimulateDllModel.COM_Read(comid);
  			if( data.Length == 0 )
  				return;
  			Simu_SendCOM(appid, comid, data);
  			SimulateDllModel.COM_SendFinish(comid);
  		}
  		
  		private void Simu_SendCOM(uint sid, int scid, byte[] data)
  		{
  			/// 如果发送到另一个本地ID
  			/// 则调用函数直接发送
  			/// 如果发送到一个其他的ID
  			/// 则先转发到主服务器，主服务器查找表，转发到指定的对象
  			if( isclient )
  			{
  				// Target 0 reaches the hub, and the message carries the source app and port so the
  				// hub can look up its links.
  				Post(new AppInteractionMessage(appid, AppInteractionMessage.Types.Simu_WriteCOM, sid, scid, data), 0 );
  			}
  			else if( isserver )
  			{
  				// Every link that leaves this source gets the data, and a source with no link
  				// drops it. A link ending at the hub writes straight into the hub's port; any
  				// other link is posted with the target app and port in place of the source.
  				foreach( var cl in comlinkers.Where(cl=>cl.SID==sid && cl.SCOMID==scid ) )
  				{
  					if(cl.TID==appid)
  					{
  						Simu_WriteCOM(cl.TCOMID, data);
  					}
  					else
  					{
  						Post(new AppInteractionMessage(appid, AppInteractionMessage.Types.Simu_WriteCOM, cl.TID, cl.TCOMID, data), cl.TID );
  					}
  				}
  			}
  		}
  		
  		/// <summary>
  		/// Turns Modbus table mbid of the project into an interaction table, filling in the
  		/// master's register values for write codes, then routes it from port mcid of this app.
  		/// Slave id, register and count are parsed from text with Parse, so non-numeric or
  		/// out-of-range text throws.
  		/// </summary>
  		public void Simu_SendModbus(int mcid, int mbid)
  		{
  			var md = IFParent.MDProj.Modbus.Children[mbid];
  			
  			var items = new ModbusInteractionItem[md.Children.Count];
  			for( var i=0;i<items.Length;++i)
  			{
  				var item = md.Children[i];
  				var slaveid = byte.Parse( item.SlaveID );
  				var returncode = item.HandleCodes[item.HandleCodeIndex];
  				
  				var slavestart = int.Parse( item.SlaveRegister );
  				var len = int.Parse( item.SlaveCount);
  				
  				var start = ModbusInteractionItem.ConvertToAddress( item.MasteRegister );
  				
  				byte[] data = null;
  				// Data size per item follows the code: 0x05/0x0F take one byte per bit, 0x06/0x10
  				// two per word and 0x32/0x33 four per double word, so a count of 3 with 0x10 gives
  				// 6 bytes. Other codes, such as the read codes handled in Simu_RecvModbus, carry
  				// an empty array.
  				switch(returncode)
  				{
  				case 0x05:
  				case 0x0F: data = new byte[len]; SimulateDllModel.GetBit(item.MasteRegister, len, data); break;
  				case 0x06:
  				case 0x10: data = new byte[len * 2]; SimulateDllModel.GetWord_Byte(item.MasteRegister, len, data); break;
  				case 0x32:
  				case 0x33: data = new byte[len * 4]; SimulateDllModel.GetDoubleWord_Byte(item.MasteRegister, len, data); break;
  				default: data = new byte[0]; break;
  				}
  				
  				items[i] = new ModbusInteractionItem(slaveid, returncode, slavestart, len, start, data);
  			}
  			
  			var mit = new ModbusInteractionTable(items);
  			
  			Simu_SendModbus(AppID, mcid, mit);
  		}
  		
  		/// <summary>
  		/// Routes like Simu_SendCOM, except that the hub keeps the master app and port in the
  		/// forwarded message and adds the target port. The slave can then send its reply back to
  		/// the master.
  		/// </summary>
  		public void Simu_SendModbus(uint mid, int mcid, ModbusInteractionTable mitable)
  		{
  			if( isclient )
  			{
  				Post(new AppInteractionMessage(appid, AppInteractionMessage.Types.Simu_WriteModbus, mid, mcid, mitable ));
  			}
  			else if( isserver )
  			{
  				foreach( var cl in comlinkers.Where(cl=>cl.SID==mid && cl.SCOMID==mcid ) )
  				{
  					if(cl.TID==appid)
  					{
  						Simu_RecvModbus(mid, mcid, cl.TCOMID, mitable);
  					}
  					else
  					{
  						Post(new AppInteractionMessage(appid, AppInteractionMessage.Types.Simu_WriteModbus, mid, mcid, cl.TCOMID, mitable), cl.TID );
  					}
  				}
  			}
  		}
  		
  		/// <summary>
  		/// Slave side. Only items whose slave id equals the station number configured for port scid
  		/// are handled, and for an scid other than 0 or 1 the station number stays 0. Write codes
  		/// store the item data into local registers, and read codes read local registers into
  		/// return items aimed at the master's registers. The reply is sent even when no item
  		/// matched, and then carries an empty list.
  		/// </summary>
  		private void Simu_RecvModbus(uint mid, int mcid, int scid, ModbusInteractionTable mitable)
  		{
  			string op = null;
  			int len = 0;
  			byte[] gdata = null;
  			
  			byte stationnumber = 0;
  			if( scid == 0 ) stationnumber = (byte) IFParent.MDProj.PARAProj.PARACom232.StationNumber;
  			if( scid == 1 ) stationnumber = (byte) IFParent.MDProj.PARAProj.PARACom485.StationNumber;
  			var ritems = new List<ModbusReturnItem>();
  			ModbusReturnItem ritem = null;
  			
  			foreach( var item in mitable.Items )
  			{
  				if( stationnumber != item.SlaveID )
  					continue;
  				
  				// The slave address is turned back into a register name for the simulation calls.
  				op = ModbusInteractionItem.ConvertToName(item.SlaveAddress);
  				len = item.SlaveLength;
  				gdata = item.Datas;
  				
  				switch(item.HandleCode)
  				{
  					case 0x05: // write single coil
  					case 0x0F:
  						SimulateDllModel.SetBit(op, len, gdata);
  						break;
  					case 0x06: // write single register
  					case 0x10:
  						SimulateDllModel.SetWord_Byte(op, len, gdata);
  						break;
  					case 0x32: // write single double register
  					case 0x33:
  						SimulateDllModel.SetDoubleWord_Byte(op, len, gdata);
  						break;
  					case 0x01:
  					case 0x02: // discrete/coil
  						gdata = new byte[len];
  						SimulateDllModel.GetBit(op, len, gdata);
  						ritem = new ModbusReturnItem(item.HandleCode, item.MasterAddress, len, gdata);
  						ritems.Add(ritem);
  						break;
  					case 0x03:
  					case 0x04: // read word register
  						gdata = new byte[len * 2];
  						SimulateDllModel.GetWord_Byte(op, len, gdata);
  						ritem = new ModbusReturnItem(item.HandleCode, item.MasterAddress, len, gdata);
  						ritems.Add(ritem);
  						break;
  					case 0x30:
  					case 0x31: // read double register
  						gdata = new byte[len * 4];
  						SimulateDllModel.GetDoubleWord_Byte(op, len, gdata);
  						ritem = new ModbusReturnItem(item.HandleCode, item.MasterAddress, len, gdata);
  						ritems.Add(ritem);
  						break;
  					default: break;
  				}
  			}
  			
  			var mrtable = new ModbusReturnTable(stationnumber, ritems.ToArray());
  			
  			// The reply's source is this app and port scid; on the hub, the reverse link stored by
  			// Simu_BuildCOMLinker leads from there back to the master.
  			Simu_ReturnModbus(mid, mcid, AppID, scid, mrtable);
  		}
  		
  		/// <summary>
  		/// Routes a reply from slave (sid, scid) to the master along the links that leave the
  		/// slave; the master ids mid and mcid travel with it but do not choose the route.
  		/// </summary>
  		public void Simu_ReturnModbus(uint mid, int mcid, uint sid, int scid, ModbusReturnTable mrtable)
  		{
  			if( isclient )
  			{
  				Post(new AppInteractionMessage(appid, AppInteractionMessage.Types.Simu_ReturnModbus, mid, mcid, sid, scid, mrtable) );
  			}
  			else if( isserver )
  			{
  				foreach( var cl in comlinkers.Where(cl=>cl.SID==sid && cl.SCOMID==scid ) )
  				{
  					if(cl.TID==appid)
  					{
  						Simu_RecvReturnModbus(mid, mcid, mrtable);
  					}
  					else
  					{
  						Post(new AppInteractionMessage(appid, AppInteractionMessage.Types.Simu_ReturnModbus, mid, mcid, sid, scid, mrtable), cl.TID );
  					}
  				}
  			}
  		}
  		
  		/// <summary>
  		/// Master side. Copies each returned read result into the master's own registers at the
  		/// item's master address, using the same byte sizes per code as the request; write codes
  		/// have nothing to return and are skipped.
  		/// </summary>
  		private void Simu_RecvReturnModbus(uint mid, int mcid, ModbusReturnTable mrtable)
  		{
  			string op = null;
  			int length = 0;
  			byte[] data = null;
  			
  			foreach( var ritem in mrtable.Items )
  			{
  				op = ModbusInteractionItem.ConvertToName( ritem.MasterAddress );
  				length = ritem.MasterLength;
  				data = ritem.Datas;
  				var code = ritem.HandleCode;
  				switch( code )
  				{
  				case 0x01:
  				case 0x02:
  					SimulateDllModel.SetBit(op, length, data);
  					break;
  				case 0x03:
  				case 0x04:
  					SimulateDllModel.SetWord_Byte(op, length, data);
  					break;
  				case 0x30:
  				case 0x31:
  					SimulateDllModel.SetDoubleWord_Byte(op, length, data);
  					break;
  				default:
  					continue;
  				}
  			}
  		}
  		
  		/// <summary>
  		/// Hands the bytes to local simulated port comid through the simulation model.
  		/// </summary>
  		public void Simu_WriteCOM(int comid, byte[] data)
  		{
  			SimulateDllModel.COM_Write(comid, data);
  		}
  		
          /// <summary>
          /// Accept callback on the hub. It gives the new client an odd id that the hub and the
          /// other clients don't use, makes the first client the successor and starts that client's
          /// read loop. It then opens a fresh pipe instance for the next client and sends every
          /// client the updated id summary.
          /// </summary>
          private void ClientConnected(IAsyncResult result)
          {
          	// smserver is null after a CloseApp on the hub, and EndWaitForConnection throws once
          	// the instance is closed; in either case no client is accepted.
          	if( smserver == null )
          		return;
          	
          	try
          	{
          		smserver.EndWaitForConnection(result);
          	}
          	catch(System.Exception)
          	{
          		// ObjectDisposeException
          		return;
          	}
          	
              var id = (uint)(random.Next() | 1);
              // Redraws until the id is unique. Example: with hub 43 and clients {7}, a draw of 7
              // or 43 is rejected.
              while( serverid == id || clientids.Contains(id) )
                  id = (uint)(random.Next() | 1);
              
              clientids.Add(id);
              if(inheritserverid == 0)
                  inheritserverid = id;
              
              var info = new ClientInfo(id, smserver);
              clientinfos.Add(info);
              reading = true;
              info.Stream.BeginRead(info.BufIn, 0, bufin.Length, ReadMessage, info);
              
              // A fifth client is one too many. It has already been registered, and it is told to
              // close with a localized message.
              if( clientinfos.Count() > 4 )
              {
                  Post(new AppInteractionMessage(appid, AppInteractionMessage.Types.CommandCloseApp, Utility.ValueConverter.GetBytes(Properties.Resources.Message_AppOutOfLimit, false)), id);
              }
              
              
              // The instance that just connected now belongs to the ClientInfo, so a new one is
              // needed to accept the next client.
              smserver = new NamedPipeServerStream(PipeName, PipeDirection.InOut, 16, PipeTransmissionMode.Message, PipeOptions.WriteThrough | PipeOptions.Asynchronous, 10000, 10000);
              iarcon = smserver.BeginWaitForConnection(ClientConnected, smserver);
              
              Post(AppInteractionMessage.Types.PostAppIDSummaries);
          }
          public bool Reading { get { return reading; } }
          public bool ToClose { get { return toclose; } }
  		
          /// <summary>
          /// Read callback shared by the client stream and every hub-side client. It parses one
          /// message, acts on it by type and role, raises Read, and starts the next read on the
          /// same stream and buffer while the pipe stays connected.
          /// </summary>
          private void ReadMessage(IAsyncResult result)
          {
              ClientInfo cinfo = null;
              PipeStream stream = null;
              byte[] datain = null;
              // The async state tells the cases apart: a ClientInfo on the hub, or the bare client
              // PipeStream on a client.
              if(result.AsyncState is ClientInfo)
              {
                  cinfo = (ClientInfo)result.AsyncState;
                  stream = cinfo.Stream;
                  datain = cinfo.BufIn;
              }
              if(result.AsyncState is PipeStream)
              {
                  stream = (PipeStream)result.AsyncState;
                  datain = bufin;
              }
              
              // The parser reads one message from the bytes this read delivered. A broken pipe ends
              // the read with no bytes or an IOException, and that gives no message.
              int inlen = 0;
              try
              {
                  if(stream != null)
                      inlen = stream.EndRead(result);
              }
              catch(System.IO.IOException)
              {
              }
              catch(ObjectDisposedException)
              {
              }
              var msg = inlen > 0
                  ? AppInteractionMessage.ReadData(datain, ref inlen)
                  : new AppInteractionMessage(0, AppInteractionMessage.Types.Null);
              switch(msg.Type)
              {
                  // On the hub, this remembers the asker and starts a collection round among all
                  // clients; on a client, it answers the hub with its own info.
                  case AppInteractionMessage.Types.RequireAppInfos:
                      if(isserver)
                      {
                          requiredappid = msg.AppID;
                          Post(AppInteractionMessage.Types.RequireAppInfos);
                      }
                      else if(isclient)
                      {
                          var info = GetLocalAppInfo();
                          Post(new AppInteractionMessage(appid, AppInteractionMessage.Types.SendAppInfo, info), serverid);
                      }
                      break;
                  case AppInteractionMessage.Types.PostAppInfos:
                      // Replaces the local list with the hub's full collection.
                      appinfos = msg.Args.Cast<AppInteractionInfo>().ToList();
                      ReceiveAllAppInfos(this, new System.Windows.RoutedEventArgs());
                      break;
                  case AppInteractionMessage.Types.SendAppInfo:
                      appinfos.Add((AppInteractionInfo)msg.Args[0]);
                      // The round is complete when there is one info per client plus the hub's
                      // own; with clients 7 and 9, that is the third reply.
                      if(appinfos.Count() >= clientids.Count() + 1)
                      {
                          ReceiveAllAppInfos(this, new System.Windows.RoutedEventArgs());
                      }
                      break;
                  case AppInteractionMessage.Types.PostAppIDSummaries:
                      // The ids arrive boxed as int, and unboxing must name the boxed type, so
                      // each id is unboxed as int and then converted. Args[3] is the id the hub
                      // gave this client.
                      serverid = (uint)(int)msg.Args[0];
                      clientids = ((uint[])msg.Args[1]).ToList();
                      inheritserverid = (uint)(int)msg.Args[2];
                      appid = (uint)(int)msg.Args[3];
                      break;
                  case AppInteractionMessage.Types.CloseApp:
                  	// n is the closing app. If it is the hub, every client relinks. If the hub
                  	// hears it from a client, the hub drops that client, picks a new successor if
                  	// needed and sends the remaining clients new summaries.
                  	var n = (uint)(int) msg.Args[0];
                  	if( n == serverid)
                  		Relink();
                  	else if( appid == serverid && isserver )
                  	{
                  		clientids.Remove(n);
                  		clientinfos.Remove(cinfo);
                  		cinfo.Dispose();
                  		// Example: successor 7 leaving with clients {9, 11} left makes 9 the
                  		// successor; with no client left, the successor becomes 0.
                  		if(inheritserverid == n)
                  		{
                  			if( clientids.Count() > 0 )
                  				inheritserverid = clientids.First();
                  			else
                  				inheritserverid = 0;
                  		}
                  		Post(AppInteractionMessage.Types.PostAppIDSummaries);
                  	}
                  	break;
                  case AppInteractionMessage.Types.CommandCloseApp:
                  	// The read callback does not run on the UI thread, so the message box and the
                  	// window close are marshalled to the dispatcher; toclose is set first so
                  	// ToClose reports the forced close.
                  	System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(()=>
  		            {
  			            toclose = true;
  			            Shell.Dialogs.LocalizedMessageBox.Show(Utility.ValueConverter.ParseToString(msg.Args.Cast<byte>().ToArray(), false), Shell.Dialogs.LocalizedMessageIcon.Stop, ifparent.WNDMain, false);
  			            IFParent.WNDMain.Close();
  		            }));
                  	break;
                  case AppInteractionMessage.Types.Simu_RequireCOM:
                  	{
                  	var sid = (uint)(int) msg.Args[0];
                  	var scid = (int) msg.Args[1];
                  	var tid = (uint)(int) msg.Args[2];
                  	var tcid = (int) msg.Args[3];
                  	
                  	Simu_BuildCOMLinker(sid, scid, tid, tcid);
                  	}
                  	break;
                  case AppInteractionMessage.Types.Simu_CloseCOM:
					// The ids mean different things by direction: from a client to the hub they
					// name the source port to close, and from the hub to a client they name the
					// port to free, which is freed only if the id is this app's.
					if( isserver )
					{
						var sid = (uint)(int) msg.Args[0];
						var scid = (int) msg.Args[1];
						
						Simu_CloseCOM(sid, scid);
					}
					else if( isclient )
					{
						var tid = (int) msg.Args[0];
						var scid = (int) msg.Args[1];
						
						if( tid == appid )
							FreeSimuCOM(scid);
					}
                  	break;
                  case AppInteractionMessage.Types.Simu_WriteCOM:
                  	{
                  	byte[] data = null;
					// As with Simu_CloseCOM, the hub receives the source app and port and routes
					// the data, while a client receives the target and writes only when the target
					// is itself.
					if( isserver )
					{
                  		var sid = (uint)(int) msg.Args[0];
                  		var scid = (int) msg.Args[1];
                  		data = (byte[]) msg.Args[2];
                  		
  						Simu_SendCOM(sid, scid, data);
					}
					else if( isclient )
					{
                  		var tid = (int) msg.Args[0];
                  		var tcid = (int) msg.Args[1];
                  		data = (byte[]) msg.Args[2];
						if( tid == AppID )
						{
							Simu_WriteCOM(tcid, data);
						}
					}
                  	}
	                break;
				case AppInteractionMessage.Types.Simu_WriteModbus:
					// A client's request reaches the hub with the master ids and the table; the
					// hub's forward to a slave adds the slave port as a third argument, hence the
					// two layouts.
					if( isserver )
					{
						var mid = (uint)(int) msg.Args[0];
						var mcid = (int) msg.Args[1];
						var mitable = (ModbusInteractionTable) msg.Args[2];
						
						Simu_SendModbus(mid, mcid, mitable);
					}
					else if( isclient )
					{
						var mid = (uint)(int) msg.Args[0];
						var mcid = (int) msg.Args[1];
						var scid = (int) msg.Args[2];
						var mitable = (ModbusInteractionTable) msg.Args[3];
						
						Simu_RecvModbus(mid, mcid, scid, mitable);
					}
					break;
				// Both roles get the same layout: the hub routes the reply on, and the master
				// applies it.
				case AppInteractionMessage.Types.Simu_ReturnModbus:
					{
						var mid = (uint)(int) msg.Args[0];
                  		var mcid = (int) msg.Args[1];
                  		var sid = (uint)(int) msg.Args[2];
						var scid = (int) msg.Args[3];
						var mrtable = (ModbusReturnTable) msg.Args[4];
						
						if( isserver )
						{
							Simu_ReturnModbus(mid, mcid, sid, scid,  mrtable);
						}
						else if( isclient )
						{
							Simu_RecvReturnModbus(mid, mcid, mrtable);
						}
					}
					break;
                  case AppInteractionMessage.Types.Simu_ReadCOM:
                  default: break;
              }
              
              // Read is raised for every completed read, including the Null message produced when
              // no bytes were read.
              var arg = new AppInteractionEventArgs(msg);
              Read(this, arg);
              
              // The same state object is passed again, so the next callback finds the same buffer
              // and ClientInfo.
              reading = stream != null && stream.IsConnected;
              if(reading)
              	stream.BeginRead(datain, 0, datain.Length, ReadMessage, (object)cinfo ?? (object)stream);
          }
  		
          public bool Writing { get { return writing; } }
          
          /// <summary>
          /// Write callback for the client stream and for hub-side client streams. The state is the
          /// array built by Post, holding the stream or ClientInfo and then the message. It
          /// finishes the write, raises Writed, then sends the next queued message from the same
          /// buffer or clears that stream's writing flag, which keeps one write in flight per
          /// stream.
          /// </summary>
          private void WriteMessage(IAsyncResult result)
          {
              var data = (object[])result.AsyncState;
              var msg = (AppInteractionMessage)data[1];
              
              ClientInfo cinfo = null;
              PipeStream stream = null;
              Queue<AppInteractionMessage> quene = null;
              // fresetwriting clears whichever flag guards this stream: the ClientInfo's own flag
              // or the client-side field.
              Func<bool> fresetwriting = null;
              byte[] dataout = null;
              if(data[0] is ClientInfo)
              {
                  cinfo = (ClientInfo)data[0];
                  stream = cinfo.Stream;
                  quene = cinfo.WriteQuene;
                  fresetwriting = () => { cinfo.Writing = false; return true; };
                  dataout = cinfo.BufOut;
              }
              if(data[0] is PipeStream)
              {
                  stream = (PipeStream)data[0];
                  quene = writequeue;
                  fresetwriting = () => { writing = false; return true; };
                  dataout = bufout;
              }
              
              if(stream != null && stream.IsConnected)
              {
                  stream.EndWrite(result);
                  stream.Flush();
              }
              
              var arg = new AppInteractionEventArgs(msg);
              Writed(this, arg);
              
              // A dropped stream discards queued messages and releases the writing flag, so a
              // relinked stream writes again.
              if(stream == null || !stream.IsConnected)
              {
                  quene.Clear();
                  fresetwriting();
              }
              else
              {
                  if(quene.Count > 0)
                  {
                      var item = quene.Dequeue();
                      int outlen = 0;
                      item.WriteData(dataout, ref outlen);
                      stream.BeginWrite(dataout, 0, outlen, WriteMessage, new object[]{cinfo ?? (object)stream ,item});
                  }
                  else
                  {
                      fresetwriting();
                  }
              }
          }
          /// <summary>
          /// reading is set when the client stream or a hub-side client starts a read, and it is
          /// updated after each read; toclose is set when the hub orders this app to close.
          /// </summary>
          private bool reading;
          private bool writing;
          private bool toclose;
          /// <summary>
          /// Messages waiting for the client stream while a write is in flight.
          /// </summary>
          private Queue<AppInteractionMessage> writequeue;
  
          public event System.Windows.RoutedEventHandler ReceiveAllAppInfos = delegate { };
          /// <summary>
          /// On the hub, sends the finished collection to the client that asked. When the hub
          /// started the round itself, requiredappid is 0 and nothing is sent; clearing it ends the
          /// round.
          /// </summary>
          private void OnReceiveAllAppInfos(object sender, System.Windows.RoutedEventArgs e)
          {
              if(isserver)
              {
                  if(requiredappid > 0)
                      Post(new AppInteractionMessage(appid, AppInteractionMessage.Types.PostAppInfos, appinfos), requiredappid);
                  requiredappid = 0;
              }
          }
          /// <summary>
          /// Client waiting for the current app info collection; 0 when no client is waiting or
          /// when the hub asked.
          /// </summary>
          private uint requiredappid;
      }
  }

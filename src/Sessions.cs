/*
 * Builds form-encoded requests for a remote session service, posts them, and turns the XML replies
 * into typed objects. Each request class flattens its fields into a body string, and the operation
 * methods on Sessions post that body to statsURL plus a fixed path through Utility.HttpPost or
 * Utility.HttpPostAsync. When the transport result reads SUCCESS, the matching reply class pulls
 * values out of the returned text by tag name. Otherwise the reply only copies the transport's
 * status fields. URLs, proxy settings and the debug flag are read from a shared TaldeTo parent,
 * and in debug mode the raw sent and received text is copied onto every reply.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Collections.Generic;


namespace TaldeTo
{
		/// <summary>
		/// Holds no per-call state beyond Parent and the path fields, so one instance can serve
		/// many operations in turn. Each operation method builds a fresh reply object and returns
		/// it.
		/// </summary>
		public class Sessions
		{
				/// <summary>
				/// Every configuration property stores its value on Parent rather than on this
				/// object. The first get or set creates a default TaldeTo when Parent is null, so
				/// Sessions objects that share one parent also share its URLs, proxy and debug
				/// flag.
				/// </summary>
				public string transURL { get {if (Parent==null)Parent = new TaldeTo(); return Parent.transURL;} set{if (Parent==null)Parent = new TaldeTo(); Parent.transURL = value;} }
				/// <summary>
				/// Every operation URL and ShowSessionURL are built by prepending this value to a
				/// path, so it decides which server all calls reach.
				/// </summary>
				public string statsURL { get {if (Parent==null)Parent = new TaldeTo(); return Parent.statsURL;} set{if (Parent==null)Parent = new TaldeTo(); Parent.statsURL = value;} }
				/// <summary>
				/// Passed unchanged, together with UsePreconfigProxy, to every Utility.HttpPost and
				/// Utility.HttpPostAsync call below.
				/// </summary>
				public IWebProxy Proxy { get {if (Parent==null)Parent = new TaldeTo(); return Parent.Proxy;} set{if (Parent==null)Parent = new TaldeTo(); Parent.Proxy = value;} }
				public bool UsePreconfigProxy { get {if (Parent==null)Parent = new TaldeTo(); return Parent.UsePreconfigProxy;} set{if (Parent==null)Parent = new TaldeTo(); Parent.UsePreconfigProxy = value;} }
				/// <summary>
				/// Read by each operation method after the post returns. When true, the reply's
				/// senddata and recvdata receive the raw text; when false they stay empty.
				/// </summary>
				public bool debug { get {if (Parent==null)Parent = new TaldeTo(); return Parent.debug;} set{if (Parent==null)Parent = new TaldeTo(); Parent.debug = value;} }
				/// <summary>
				/// Public and writable. Setting it back to null makes the next property access
				/// create a fresh default TaldeTo, so URLs, proxy and debug settings made before
				/// that point no longer apply to this object.
				/// </summary>
				public TaldeTo Parent = null;
				/// <summary>
				/// Relative paths joined to statsURL by plain string concatenation, with no
				/// separator handling. A statsURL that already ends in '/' therefore produces a
				/// double slash, and one without a scheme and host produces a relative string.
				/// </summary>
				internal string CancelSessionBaseUrl = "/soft/cancelsession.asp";
				internal string DestroySessionBaseUrl = "/soft/destroysession.asp";
				internal string CreateSessionBaseUrl = "/soft/createsession.asp";
				internal string CheckSessionBaseUrl = "/soft/checksession.asp";
				internal string SendSessionBaseUrl = "/soft/sendsession.asp";
				/// <summary>
				/// The search, field, form, state and country operations post to methods of a
				/// sessions.asmx web service. The create, check, send, cancel, destroy and spawn
				/// operations post to .asp pages.
				/// </summary>
				internal string SearchSessionsBaseUrl = "/wswebservices/sessions.asmx/SearchSessions";
				internal string GetSessionFieldsBaseUrl = "/wswebservices/sessions.asmx/GetSessionFields";
				internal string SpawnSessionBaseUrl = "/soft/spawnsession.asp";
				internal string GetSessionFormsListBaseUrl = "/wswebservices/sessions.asmx/GetSessionFormsList";
				internal string GetFormFieldDefinitionsBaseUrl = "/wswebservices/sessions.asmx/GetFormFieldDefinitions";
				internal string GetSessionFormFieldStateListBaseUrl = "/wswebservices/sessions.asmx/GetSessionFormFieldStateList";
				internal string GetSessionFormFieldCountryListBaseUrl = "/wswebservices/sessions.asmx/GetSessionFormFieldCountryList";
				
				public Sessions()
				{
				}


				/// <summary>
				/// Assigning debug goes through the property setter, which creates a default
				/// TaldeTo on Parent first, so this instance never shares its settings with another
				/// Sessions.
				/// </summary>
				public Sessions(bool Debug)
				{
						debug = Debug;
				}


				/// <summary>
				/// Both assignments go through the property setters, so the URLs land on a newly
				/// created default TaldeTo rather than on this object.
				/// </summary>
				public Sessions(string transurl, string statsurl)
				{
						transURL = transurl;
						statsURL = statsurl;
				}

				public Sessions(string transurl, string statsurl, bool Debug)
				{
						transURL = transurl;
						statsURL = statsurl;
						debug = Debug;
				}

				/// <summary>
				/// Shares the given parent, so changing its URLs, proxy or debug flag later affects
				/// this object too. Passing null leaves Parent unset until the first property
				/// access creates a default.
				/// </summary>
				public Sessions(TaldeTo parent)
				{
						Parent = parent;
				}
			
				/// <summary>
				/// Request body for CreateSession. The constructor fills every string with an empty
				/// value, so Serialize never sees a null from the defaults.
				/// </summary>
				public class CreateSessionRequest
				{
						public string username;
						public string password;
						public int clientid;
						public int siteid;
						public int priceid;
						public string formname;
						public string transtype;
						public string amount;
						/// <summary>
						/// Extra name/value pairs appended after the fixed parameters. Only the
						/// values are encoded; the keys go into the body exactly as given.
						/// </summary>
						public Dictionary<string,string> userfields;
			
						public CreateSessionRequest()
						{
								username = "";
								password = "";
								clientid = 0;
								siteid = 0;
								priceid = 0;
								formname = "";
								transtype = "";
								amount = "";
								userfields = new Dictionary<string, string>();
						}

						/// <summary>
						/// Writes the eight fixed parameters in a set order, turning the integers
						/// into text first, then one pair per userfields entry. For example,
						/// clientid 12 gives "&amp;clientid=" followed by the encoded "12". A
						/// userfields key equal to a fixed name such as amount makes that parameter
						/// appear twice in the body.
						/// </summary>
						internal string Serialize()
						{
								string s = "";
								s += "username=" + Utility.UrlEncode(username);
								s += "&password=" + Utility.UrlEncode(password);
								s += "&clientid=" + Utility.UrlEncode(clientid.ToString());
								s += "&siteid=" + Utility.UrlEncode(siteid.ToString());
								s += "&priceid=" + Utility.UrlEncode(priceid.ToString());
								s += "&formname=" + Utility.UrlEncode(formname);
								s += "&transtype=" + Utility.UrlEncode(transtype);
								s += "&amount=" + Utility.UrlEncode(amount);
								foreach(KeyValuePair<string,string> kv in userfields)
								{
										s += "&" + kv.Key + "=" + Utility.UrlEncode(kv.Value);
								}
								return s;
						}
				}



				/// <summary>
				/// Request body for CheckSession. wait and waitforcompleted are free strings, sent
				/// as given, with an empty string when unset.
				/// </summary>
				public class CheckSessionRequest
				{
						public string username;
						public string password;
						public string wait;
						public string waitforcompleted;
						public string sessionid;
						public Dictionary<string,string> userfields;
			
						public CheckSessionRequest()
						{
								username = "";
								password = "";
								wait = "";
								waitforcompleted = "";
								sessionid = "";
								userfields = new Dictionary<string, string>();
						}

						/// <summary>
						/// Five fixed parameters followed by userfields entries, which use the same
						/// raw-key, encoded-value scheme as CreateSessionRequest.
						/// </summary>
						internal string Serialize()
						{
								string s = "";
								s += "username=" + Utility.UrlEncode(username);
								s += "&password=" + Utility.UrlEncode(password);
								s += "&wait=" + Utility.UrlEncode(wait);
								s += "&waitforcompleted=" + Utility.UrlEncode(waitforcompleted);
								s += "&sessionid=" + Utility.UrlEncode(sessionid);
								foreach(KeyValuePair<string,string> kv in userfields)
								{
										s += "&" + kv.Key + "=" + Utility.UrlEncode(kv.Value);
								}
								return s;
						}

				}



				/// <summary>
				/// Request body for SendSession, carrying the text and the phone and email targets.
				/// </summary>
				public class SendSessionRequest
				{
						public string username;
						public string password;
						public int clientid;
						public string sessionid;
						public string message;
						public string phone;
						public string email;
						public string email_from;
						public string send_email;
						public string send_sms;
						public string send_html;
			
						public SendSessionRequest()
						{
								username = "";
								password = "";
								clientid = 0;
								sessionid = "";
								message = "";
								phone = "";
								email = "";
								email_from = "";
								send_email = "";
								send_sms = "";
								send_html = "";
						}
				
						/// <summary>
						/// Most parameters are written even when empty, so the server receives, for
						/// example, "&amp;phone=" with no value.
						/// </summary>
						internal string Serialize()
						{
								string s = "";
								s += "username=" + Utility.UrlEncode(username);
								s += "&password=" + Utility.UrlEncode(password);
								s += "&clientid=" + Utility.UrlEncode(clientid.ToString());
								s += "&sessionid=" + Utility.UrlEncode(sessionid);
								s += "&message=" + Utility.UrlEncode(message);
								s += "&phone=" + Utility.UrlEncode(phone);
								s += "&email=" + Utility.UrlEncode(email);
								s += "&email_from=" + Utility.UrlEncode(email_from);
								// send_email and send_sms are left out of the body entirely when
								// null or empty. send_html, just below, is always sent, even when
								// it is empty.
								if (!String.IsNullOrEmpty(send_email))
										s += "&send_email=" + Utility.UrlEncode(send_email);
								if (!String.IsNullOrEmpty(send_sms))
										s += "&send_sms=" + Utility.UrlEncode(send_sms);
								s += "&send_html=" + Utility.UrlEncode(send_html);
								return s;
						}
				}


				/// <summary>
				/// clientid is a string here, while the other request classes hold it as an int.
				/// That means an empty clientid is sent as "&amp;clientid=" rather than as "0".
				/// </summary>
				public class CancelSessionRequest
				{
						public string username;
						public string password;
						public string clientid;
						public string sessionid;
			
						public CancelSessionRequest()
						{
								username = "";
								password = "";
								clientid = "";
								sessionid = "";
						}
				
						/// <summary>
						/// The parameter order here is username, clientid, password, sessionid,
						/// which differs from the other request classes.
						/// </summary>
						internal string Serialize()
						{
								string s = "";
								s += "username=" + Utility.UrlEncode(username);
								s += "&clientid=" + Utility.UrlEncode(clientid);
								s += "&password=" + Utility.UrlEncode(password);
								s += "&sessionid=" + Utility.UrlEncode(sessionid);
								return s;
						}
				}


				/// <summary>
				/// Search criteria for SearchSessions. Most filters default to empty strings or
				/// zero, and the date range defaults to today.
				/// </summary>
				public class SearchSessionsRequest
				{
						public string username;
						public string password;
						public int clientid;
						public int siteid;
						public string startdate;
						public string enddate;
						public string sessionid;
						public string amount;
						public string approvedamt;
						public string transtype;
						public string cardpart;
						public string approved;
						public int gateid;
						public string completed;
						public string cancelled;
						public string reverseorder;
						public SearchSessionsRequest() { Clear(); }
			
						/// <summary>
						/// Resets every criterion and can be called to reuse one request object for
						/// several searches.
						/// </summary>
						public void Clear()
						{
								username = "";
								password = "";
								clientid = 0;
								siteid = 0;
								// The '/' in the custom format string is replaced by the current
								// culture's date separator, so the default date text depends on
								// the machine's culture settings, not only on the clock.
								startdate = DateTime.Today.ToString("MM/dd/yy");
								enddate = DateTime.Today.ToString("MM/dd/yy");
								sessionid = "";
								amount = "";
								approvedamt = "";
								transtype = "";
								cardpart = "";
								approved = "";
								gateid = 0;
								completed = "";
								cancelled = "";
								// reverseorder is the only search criterion with a non-empty
								// default, "1".
								reverseorder = "1";
						}

						/// <summary>
						/// Username, password, startdate and enddate are top-level parameters. All
						/// other criteria travel together as one XML document in the searchxml
						/// parameter. Password goes through Utility.defaulted with String.Empty as
						/// the default. Every value is URL-encoded, searchxml as a whole.
						/// </summary>
						public string Serialize()
						{
								// The XML is built first and then URL-encoded as one string, so
								// values such as amount or cardpart are not encoded one by one.
								// Zero-valued integers are turned into the text "0" before they
								// reach Utility.xml.
								return
										Utility.parameters(
												Utility.required("username", Utility.UrlEncode(username)) +
												Utility.and(Utility.defaulted("password", Utility.UrlEncode(password), String.Empty)) +
												Utility.and(Utility.required("startdate", Utility.UrlEncode(startdate))) +
												Utility.and(Utility.required("enddate", Utility.UrlEncode(enddate))) +
												Utility.and(
														Utility.required("searchxml", Utility.UrlEncode(
																Utility.xml("search",
																		Utility.xml("clientid", clientid.ToString(), true) +
																		Utility.xml("siteid", siteid.ToString(), true) +
                                                                        Utility.xml("sessionid", sessionid.ToString(), true) +
																		Utility.xml("amount", amount, true) +
																		Utility.xml("approvedamt", approvedamt, true) +
																		Utility.xml("transtype", transtype, true) +
																		Utility.xml("cardpart", cardpart, true) +
																		Utility.xml("approved", approved, true) +
																		Utility.xml("gateid", gateid.ToString(), true) +
																		Utility.xml("completed", completed.ToString(), true) +
																		Utility.xml("cancelled", cancelled.ToString(), true) +
																		Utility.xml("reverseorder", reverseorder, true),
																		false
														))
												)
										)
								);
						}
				}



				/// <summary>
				/// Request body for GetSessionFields: credentials plus the session whose fields are
				/// wanted.
				/// </summary>
				public class GetSessionFieldsRequest
				{
						public string username;
						public string password;
						public string sessionid;
						public GetSessionFieldsRequest()
						{
								username = "";
								password = "";
								sessionid = "";
						}

						internal string Serialize()
						{
								string s = "";
								s += "username=" + Utility.UrlEncode(username);
								s += "&password=" + Utility.UrlEncode(password);
								s += "&sessionid=" + Utility.UrlEncode(sessionid);
								return s;
						}
				}


				/// <summary>
				/// Request body for SpawnSession. It carries only a session id and an amount, with
				/// no credentials, so the spawn post sends just these two parameters.
				/// </summary>
				public class SpawnSessionRequest
				{
						public string sessionid;
						public string amount;
						public SpawnSessionRequest()
						{
								sessionid = "";
								amount = "";
						}

						internal string Serialize()
						{
								string s = "";
								s += "sessionid=" + Utility.UrlEncode(sessionid);
								s += "&amount=" + Utility.UrlEncode(amount);
								return s;
						}
				}

				/// <summary>
				/// Has no Serialize method. MultiSession reads its two fields directly to build a
				/// query string.
				/// </summary>
				public class MultiSessionRequest
				{
						public string sessionid;
						public string amount;
						public MultiSessionRequest()
						{
								sessionid = "";
								amount = "";
						}
				}


				/// <summary>
				/// Request body for DestroySession, with the same three parameters and order as
				/// GetSessionFieldsRequest.
				/// </summary>
				public class DestroySessionRequest
				{
						public string username;
						public string password;
						public string sessionid;
						public DestroySessionRequest()
						{
								username = "";
								password = "";
								sessionid = "";
						}

						internal string Serialize()
						{
								string s = "";
								s += "username=" + Utility.UrlEncode(username);
								s += "&password=" + Utility.UrlEncode(password);
								s += "&sessionid=" + Utility.UrlEncode(sessionid);
								return s;
						}
				}


				/// <summary>
				/// Request body for GetSessionFormsList. A zero clientid is still sent, as "0".
				/// </summary>
				public class GetSessionFormsListRequest
				{
						public string username;
						public string password;
						public int clientid;
						public GetSessionFormsListRequest()
						{
								username = "";
								password = "";
								clientid = 0;
						}

						internal string Serialize()
						{
								string s = "";
								s += "username=" + Utility.UrlEncode(username);
								s += "&password=" + Utility.UrlEncode(password);
								s += "&clientid=" + Utility.UrlEncode(clientid.ToString());
								return s;
						}
				}



				/// <summary>
				/// Request body for GetFormFieldDefinitions, which adds formid to the credentials
				/// and clientid.
				/// </summary>
				public class GetFormFieldDefinitionsRequest
				{
						public string username;
						public string password;
						public int clientid;
						public int formid;
						public GetFormFieldDefinitionsRequest()
						{
								username = "";
								password = "";
								clientid = 0;
								formid = 0;
						}

						internal string Serialize()
						{
								string s = "";
								s += "username=" + Utility.UrlEncode(username);
								s += "&password=" + Utility.UrlEncode(password);
								s += "&clientid=" + Utility.UrlEncode(clientid.ToString());
								s += "&formid=" + Utility.UrlEncode(formid.ToString());
								return s;
						}
				}

				/// <summary>
				/// Request bodies for the state and country lists carry only credentials.
				/// </summary>
				public class GetSessionFormsFieldStateListRequest
				{
						public string username;
						public string password;
						public GetSessionFormsFieldStateListRequest()
						{
								username = "";
								password = "";
						}

						internal string Serialize()
						{
								string s = "";
								s += "username=" + Utility.UrlEncode(username);
								s += "&password=" + Utility.UrlEncode(password);
								return s;
						}
				}



				public class GetSessionFormsFieldCountryListRequest
				{
						public string username;
						public string password;
						public GetSessionFormsFieldCountryListRequest()
						{
								username = "";
								password = "";
						}

						internal string Serialize()
						{
								string s = "";
								s += "username=" + Utility.UrlEncode(username);
								s += "&password=" + Utility.UrlEncode(password);
								return s;
						}
				}
				
				

				/// <summary>
				/// Reply to CreateSession. senddata and recvdata are filled only in debug mode.
				/// </summary>
				public class CreateSessionReply
				{
						public string response;
						public string responsecode;
						public string description;
						public string responseurl;
						
						public string sessionid;
						public string senddata;
						public string recvdata;
						
						public CreateSessionReply()
						{
								Clear();
						}

						public void Clear()
						{
								response = "";
								responsecode = "";
								description = "";
								responseurl = "";
								sessionid = "";
								senddata = "";
								recvdata = "";
						}

						/// <summary>
						/// All five tags are searched across the whole reply text. Unlike
						/// CheckSessionReply, sessionid is not looked for inside a datablock here.
						/// </summary>
						internal void DeSerialize(string xml)
						{
								response = Utility.XMLExtract(xml, "response");
								responsecode = Utility.XMLExtract(xml, "responsecode");
								description = Utility.XMLExtract(xml, "description");
								responseurl = Utility.XMLExtract(xml, "responseurl");
								sessionid = Utility.XMLExtract(xml, "sessionid");
						}
				}



				/// <summary>
				/// Reply to CheckSession. The named fields hold known datablock tags, and
				/// userfields receives what Utility.XMLExtractAll yields from the same datablock.
				/// </summary>
				public class CheckSessionReply
				{
						public string response;
						public string responsecode;
						public string description;
						public string responseurl;
						
						public string sessionid;
						public string completed;
						public string approved;
						public string declinecount;
						public string gateid;
						public string transtype;
						public string authcode;
						public string avsreply;
						public string cvv2reply;
						public string declinestr;
						public string cardtype;
						public string cardname;
						public string first6;
						public string last4;
						public string keyed;
						public string expmonth;
						public string expyear;
                        public string approvedamt;
                        public string tip;
                        public string bal;
						public string invoiceno;
						public string corporatecardindicator;
                        public string processor_token;
			            public string surcharge;
                        public string conveniencefee;
						public Dictionary<string,string> userfields;
						public string senddata;
						public string recvdata;
						
						
						/// <summary>
						/// userfields must exist before Clear runs, because Clear calls
						/// userfields.Clear() and would fail on null.
						/// </summary>
						public CheckSessionReply()
						{
								userfields = new Dictionary<string, string>();
								Clear();
						}
						
						/// <summary>
						/// Resets every string to empty and empties userfields in place, so a
						/// dictionary reference held by a caller is emptied as well.
						/// </summary>
						public void Clear()
						{
								response = "";
								responsecode = "";
								description = "";
								responseurl = "";
						
								sessionid = "";
								completed = "";
								approved = "";
								declinecount = "";
								gateid = "";
								transtype = "";
								authcode = "";
								avsreply = "";
								cvv2reply = "";
								declinestr = "";
								cardtype = "";
								cardname = "";
								first6 = "";
								last4 = "";
								keyed = "";
								expmonth = "";
								expyear = "";
                                approvedamt = "";
								tip = "";
								bal = "";
                                invoiceno = "";
								corporatecardindicator = "";
                                processor_token = "";
								surcharge = "";
								conveniencefee = "";
								userfields.Clear();
								senddata = "";
								recvdata = "";
						}

						/// <summary>
						/// The four status fields are read on every call. The datablock fields are
						/// read only when response says SUCCESS; otherwise they keep whatever Clear
						/// or an earlier call left in them.
						/// </summary>
						internal void DeSerialize(string xml)
						{
								response = Utility.XMLExtract(xml, "response");
								responsecode = Utility.XMLExtract(xml, "responsecode");
								description = Utility.XMLExtract(xml, "description");
								responseurl = Utility.XMLExtract(xml, "responseurl");
						
								// The comparison ignores case but does not trim. For example,
								// "success" passes, while " SUCCESS" with a leading space does
								// not, even though the transport check in the operation methods
								// trims.
								if(response.ToUpper()=="SUCCESS")
								{
										// Every later lookup searches only this datablock, so a
										// tag of the same name elsewhere in the reply cannot be
										// picked up by mistake.
										string db = Utility.XMLExtract(xml, "datablock");
										
										sessionid = Utility.XMLExtract(db, "sessionid");
										completed = Utility.XMLExtract(db, "completed");
										approved = Utility.XMLExtract(db, "approved");
										
										declinecount = Utility.XMLExtract(db, "declinecount");
										gateid = Utility.XMLExtract(db, "gateid");
										transtype = Utility.XMLExtract(db, "transtype");
										authcode = Utility.XMLExtract(db, "authcode");
										avsreply = Utility.XMLExtract(db, "avsreply");
										cvv2reply = Utility.XMLExtract(db, "cvv2reply");
										declinestr = Utility.XMLExtract(db, "declinestr");
										
										cardtype = Utility.XMLExtract(db, "cardtype");
										cardname = Utility.XMLExtract(db, "cardname");
										first6 = Utility.XMLExtract(db, "first6");
										last4 = Utility.XMLExtract(db, "last4");
										keyed = Utility.XMLExtract(db, "keyed");
										expmonth = Utility.XMLExtract(db, "expmonth");
										expyear = Utility.XMLExtract(db, "expyear");
										invoiceno = Utility.XMLExtract(db, "invoiceno");
										approvedamt = Utility.XMLExtract(db, "approvedamt");
										tip = Utility.XMLExtract(db, "tip");
										bal = Utility.XMLExtract(db, "bal");
										corporatecardindicator = Utility.XMLExtract(db, "corporatecardindicator");
                                        processor_token = Utility.XMLExtract(db, "processor_token");
										surcharge = Utility.XMLExtract(db, "surcharge");
										conveniencefee = Utility.XMLExtract(db, "conveniencefee");

										// Holds the upper-cased names of the 25 tags read into
										// named fields above and is passed with userfields to
										// Utility.XMLExtractAll. A tag that gains its own field
										// above must also be added here to keep the two sets
										// matched.
										List<string> knownsessionfields = new List<string>();

										knownsessionfields.Add("sessionid".ToUpper());
										knownsessionfields.Add("completed".ToUpper());
										knownsessionfields.Add("approved".ToUpper());
										knownsessionfields.Add("declinecount".ToUpper());
										knownsessionfields.Add("gateid".ToUpper());
										knownsessionfields.Add("transtype".ToUpper());
										knownsessionfields.Add("authcode".ToUpper());
										knownsessionfields.Add("avsreply".ToUpper());
										knownsessionfields.Add("cvv2reply".ToUpper());
										knownsessionfields.Add("declinestr".ToUpper());
										knownsessionfields.Add("cardtype".ToUpper());
										knownsessionfields.Add("cardname".ToUpper());
										knownsessionfields.Add("first6".ToUpper());
										knownsessionfields.Add("last4".ToUpper());
										knownsessionfields.Add("keyed".ToUpper());
										knownsessionfields.Add("expmonth".ToUpper());
										knownsessionfields.Add("expyear".ToUpper());
										knownsessionfields.Add("invoiceno".ToUpper());
										knownsessionfields.Add("corporatecardindicator".ToUpper());
                                        knownsessionfields.Add("processor_token".ToUpper());
										knownsessionfields.Add("surcharge".ToUpper());
										knownsessionfields.Add("conveniencefee".ToUpper());
										knownsessionfields.Add("approvedamt".ToUpper());
										knownsessionfields.Add("tip".ToUpper());
										knownsessionfields.Add("bal".ToUpper());

										Utility.XMLExtractAll(db, userfields, knownsessionfields);
								}
						}
				}




				/// <summary>
				/// Status and info for one delivery channel of SendSession.
				/// </summary>
				public class SendSessionResult
				{
						public string status;
						public string info;
			
						public SendSessionResult()
						{
								Clear();
						}
				
						public void Clear()
						{
								status = "";
								info = "";
						}
				}

				public class SendSessionReply
				{
						public string response;
						public string responsecode;
						public string description;
						public string responseurl;
						
						/// <summary>
						/// Both results are null after construction, because Clear only clears
						/// results that already exist. They become objects only when DeSerialize
						/// runs, so a reply that failed at the transport step returns them as null.
						/// </summary>
						public SendSessionResult email_result;
						public SendSessionResult sms_result;
						
						public string senddata;
						public string recvdata;
						
						public SendSessionReply()
						{
								Clear();
						}

						public void Clear()
						{
								response = "";
								responsecode = "";
								description = "";
								responseurl = "";
								if (email_result != null)
										email_result.Clear();
								if (sms_result != null)
										sms_result.Clear();
								senddata = "";
								recvdata = "";
						}

						/// <summary>
						/// Creates both result objects on every call, even when the email_result or
						/// sms_result element is absent. In that case status and info are whatever
						/// Utility.XMLExtract gives for that input.
						/// </summary>
						internal void DeSerialize(string xml)
						{
								response = Utility.XMLExtract(xml, "response");
								responsecode = Utility.XMLExtract(xml, "responsecode");
								description = Utility.XMLExtract(xml, "description");
								responseurl = Utility.XMLExtract(xml, "responseurl");
								
								string email_xml = Utility.XMLExtract(xml, "email_result");
								string sms_xml = Utility.XMLExtract(xml, "sms_result");
								
								email_result = new SendSessionResult();
								email_result.status = Utility.XMLExtract(email_xml, "status");
								email_result.info = Utility.XMLExtract(email_xml, "info");
								sms_result = new SendSessionResult();
								sms_result.status = Utility.XMLExtract(sms_xml, "status");
								sms_result.info = Utility.XMLExtract(sms_xml, "info");
						}
				}



				/// <summary>
				/// One record parsed from SearchSessions results. Some names differ from
				/// CheckSessionReply, for example processortoken versus processor_token and
				/// decline_count versus declinecount, because each name matches the tag it is read
				/// from.
				/// </summary>
				public class Session
				{
						public string sessionid;
						public string date;
						public string formid;
						public string formname;
						public int clientid;
						public int siteid;
						public string sitename;
						public int priceid;
						public string transtype;
						public string first6;
						public string last4;
						public string approved;
						public string amount;
						public string approvedamt;
						public string reason;
						public int gateid;
						public string authcode;
						public string avsreply;
						public string cvv2reply;
						public string cancelled;
						public string completed;
						public string processortoken;
						public string decline_count;
			            public string template_flag;
			
						public Session()
						{
					            sessionid = "";
					            date = "";
					            formid = "";
					            formname = "";
					            clientid = 0;
					            siteid = 0;
					            sitename = "";
					            priceid = 0;
					            transtype = "";
					            first6 = "";
					            last4 = "";
					            approved = "";
					            amount = "";
					            approvedamt = "";
					            reason = "";
					            gateid = 0;
					            authcode = "";
					            avsreply = "";
					            cvv2reply = "";
					            cancelled = "";
					            completed = "";
					            processortoken = "";
					            decline_count = "";
					            template_flag = "";
						}
				}

				/// <summary>
				/// Reply to SearchSessions. The raw Sessions text is kept in _Sessions and parsed
				/// into the sessions list.
				/// </summary>
				public class SearchSessionsReply
				{
						public string response;
						public string responsecode;
						public string description;
						public string responseurl;
						
						/// <summary>
						/// Public backing field. Assigning it directly skips parsing and leaves
						/// sessions unchanged; only the Sessions property setter rebuilds the list.
						/// </summary>
						public string _Sessions;
						public List<Session> sessions;
			
						public string senddata;
						public string recvdata;
						
						public SearchSessionsReply()
						{
								Clear();
						}
						
						public void Clear()
						{
								response = "";
								responsecode = "";
								description = "";
								responseurl = "";
				
								_Sessions = "";
								// Clear replaces the list with a new one instead of emptying it,
								// so a list obtained earlier keeps its old records.
								sessions = new List<Session>();
								
								senddata = "";
								recvdata = "";
						}
						
						public string Sessions
						{
								get { return _Sessions; }
								// Every assignment discards the previous list and rebuilds it from
								// the new text. A null value is treated as empty and yields no
								// records.
								set
								{
										_Sessions = value;
										sessions = new List<Session>();
										try
										{
												// s is an upper-cased copy used only to find closing
												// tags regardless of case. os keeps the original
												// case so extracted values are unchanged. Both are
												// cut by the same length on each pass, which keeps
												// their indexes aligned.
												string s = (_Sessions + "").ToUpper();
												string os = _Sessions + "";
									
												while (s.Contains("</SESSION>"))
												{	
														// Adding 10, the length of "</SESSION>", makes d run
														// through the end of the closing tag. For
														// "<Session><sessionid>A1</sessionid></Session>…",
														// the tag is found at index 34, so d takes the first
														// 44 characters and both strings drop them. Any text
														// before a record's opening tag also ends up in d.
														string d = os.Substring(0, s.IndexOf("</SESSION>") + 10);
														s = s.Remove(0, d.Length);
														os = os.Remove(0, d.Length);
														
														Session session = new Session();
														session.sessionid = Utility.XMLExtract(d, "sessionid");
														session.date = Utility.XMLExtract(d, "date");
														session.formid = Utility.XMLExtract(d, "formid");
														session.formname = Utility.XMLExtract(d, "formname");
														// clientid, siteid, priceid and gateid go through
														// XMLExtractI to become ints; all other record
														// fields stay strings.
														session.clientid = Utility.XMLExtractI(d, "clientid");
														session.siteid = Utility.XMLExtractI(d, "siteid");
														session.sitename = Utility.XMLExtract(d, "sitename");
														session.priceid = Utility.XMLExtractI(d, "priceid");
														session.transtype = Utility.XMLExtract(d, "transtype");
														session.first6 = Utility.XMLExtract(d, "first6");
														session.last4 = Utility.XMLExtract(d, "last4");
														session.approved = Utility.XMLExtract(d, "approved");
														session.amount = Utility.XMLExtract(d, "amount");
														session.approvedamt = Utility.XMLExtract(d, "approvedamt");
														session.reason = Utility.XMLExtract(d, "reason");
														session.gateid = Utility.XMLExtractI(d, "gateid");
														session.authcode = Utility.XMLExtract(d, "authcode");
														session.avsreply = Utility.XMLExtract(d, "avsreply");
														session.cvv2reply = Utility.XMLExtract(d, "cvv2reply");
														session.cancelled = Utility.XMLExtract(d, "cancelled");
														session.completed = Utility.XMLExtract(d, "completed");
														session.processortoken = Utility.XMLExtract(d, "processortoken");
														session.decline_count = Utility.XMLExtract(d, "decline_count");
														session.template_flag = Utility.XMLExtract(d, "template_flag");
										    
														// If an exception is thrown partway through the
														// loop, records added before it stay in the list.
														sessions.Add(session);
												}
									
												// if the xml parsing blows up, just eat the exception and return whatever we got
						
										}
										catch{}
								}
						}
			
						/// <summary>
						/// The records are looked up under the tag "Sessions". Assigning the
						/// property, rather than _Sessions, is what triggers the parse.
						/// </summary>
						internal void DeSerialize(string xml)
						{
								response = Utility.XMLExtract(xml, "response");
								responsecode = Utility.XMLExtract(xml, "responsecode");
								description = Utility.XMLExtract(xml, "description");
								responseurl = Utility.XMLExtract(xml, "responseurl");
								Sessions = Utility.XMLExtract(xml, "Sessions");
						}
				}




				/// <summary>
				/// Reply to CancelSession. The datablock is kept as raw, unparsed text.
				/// </summary>
				public class CancelSessionReply
				{
						public string response;
						public string responsecode;
						public string description;
						public string responseurl;
						
						public string datablock;
						
						public string senddata;
						public string recvdata;
						
						public CancelSessionReply()
						{
								Clear();
						}

						public void Clear()
						{
								response = "";
								responsecode = "";
								description = "";
								responseurl = "";
								datablock = "";
								senddata = "";
								recvdata = "";
						}

						internal void DeSerialize(string xml)
						{
								response = Utility.XMLExtract(xml, "response");
								responsecode = Utility.XMLExtract(xml, "responsecode");
								description = Utility.XMLExtract(xml, "description");
								responseurl = Utility.XMLExtract(xml, "responseurl");
								datablock = Utility.XMLExtract(xml, "datablock");
						}
				}



				/// <summary>
				/// Reply to DestroySession, with the same shape and parsing as CancelSessionReply.
				/// </summary>
				public class DestroySessionReply
				{
						public string response;
						public string responsecode;
						public string description;
						public string responseurl;
						
						public string datablock;
						
						public string senddata;
						public string recvdata;
						
						public DestroySessionReply()
						{
								Clear();
						}

						public void Clear()
						{
								response = "";
								responsecode = "";
								description = "";
								responseurl = "";
								datablock = "";
								senddata = "";
								recvdata = "";
						}

						internal void DeSerialize(string xml)
						{
								response = Utility.XMLExtract(xml, "response");
								responsecode = Utility.XMLExtract(xml, "responsecode");
								description = Utility.XMLExtract(xml, "description");
								responseurl = Utility.XMLExtract(xml, "responseurl");
						
								datablock = Utility.XMLExtract(xml, "datablock");
						}
				}




				/// <summary>
				/// Reply to GetSessionFields. The raw text is kept in _Fields, and the parsed
				/// name/value pairs go into fields.
				/// </summary>
				public class GetSessionFieldsReply
				{
						public string response;
						public string responsecode;
						public string description;
						public string responseurl;
						
						public string _Fields;
						public Dictionary<string,string> fields;
						
						public string senddata;
						public string recvdata;
						
						public GetSessionFieldsReply()
						{
								Clear();
						}
						
						public void Clear()
						{
						    response = "";
						    responsecode = "";
						    description = "";
						    responseurl = "";
			
						    _Fields = "";
						    // A new dictionary replaces the old one, so a dictionary obtained
						    // earlier keeps its previous contents.
						    fields = new Dictionary<string, string>();
						    
						    senddata = "";
						    recvdata = "";
						}
						
						public string Fields
						{
								get { return _Fields; }
								// Uses the same paired upper-case and original-case slicing as
								// SearchSessionsReply, with "</FIELD>" as the record end. A null
								// value yields an empty dictionary.
								set
								{
										_Fields = value;
										fields = new Dictionary<string, string>();
										try
										{
												string s = (_Fields + "").ToUpper();
												string os = _Fields + "";
									
												while (s.Contains("</FIELD>"))
												{	
														// Adding 8, the length of "</FIELD>", makes d
														// include the closing tag. For
														// "<field><fieldname>a</fieldname><fieldvalue>b</fieldvalue></field>",
														// the tag starts at 57, so d is all 65 characters.
														string d = os.Substring(0, s.IndexOf("</FIELD>") + 8);
														s = s.Remove(0, d.Length);
														os = os.Remove(0, d.Length);
														
														string fieldname = Utility.XMLExtract(d, "fieldname");
														string fieldvalue = Utility.XMLExtract(d, "fieldvalue");
										    
														// A repeated field name keeps its last value.
														fields[fieldname] = fieldvalue;
												}
									
												// if the xml parsing blows up, just eat the exception and return whatever we got
						
										}
										catch{}
								}
						}

						internal void DeSerialize(string xml)
						{
								response = Utility.XMLExtract(xml, "response");
								responsecode = Utility.XMLExtract(xml, "responsecode");
								description = Utility.XMLExtract(xml, "description");
								responseurl = Utility.XMLExtract(xml, "responseurl");
						
								// The field records are looked up under the lower-case tag
								// "fields".
								Fields = Utility.XMLExtract(xml, "fields");
						}
				}




				/// <summary>
				/// Reply to SpawnSession. sessionid is read from anywhere in the reply text, not
				/// from a datablock.
				/// </summary>
				public class SpawnSessionReply
				{
						public string response;
						public string responsecode;
						public string description;
						public string responseurl;
						
						public string sessionid;

						public string senddata;
						public string recvdata;
						
						public SpawnSessionReply()
						{
								Clear();
						}
						
						public void Clear()
						{
								response = "";
								responsecode = "";
								description = "";
								responseurl = "";
								sessionid = "";
								senddata = "";
								recvdata = "";
						}

						internal void DeSerialize(string xml)
						{
								response = Utility.XMLExtract(xml, "response");
								responsecode = Utility.XMLExtract(xml, "responsecode");
								description = Utility.XMLExtract(xml, "description");
								responseurl = Utility.XMLExtract(xml, "responseurl");
								sessionid = Utility.XMLExtract(xml, "sessionid");
						}
				}



				/// <summary>
				/// Reply to GetSessionFormsList. Unlike SearchSessionsReply, this reply creates its
				/// list once and empties it in place afterwards.
				/// </summary>
				public class GetSessionFormsListReply
				{
						public string response;
						public string responsecode;
						public string description;
						public string responseurl;
						
						public string _sessionforms;
						public List<SessionForm> sessionforms;
						
						public string senddata;
						public string recvdata;
						
						/// <summary>
						/// The list is created before Clear, because Clear calls
						/// sessionforms.Clear() and would fail on null.
						/// </summary>
						public GetSessionFormsListReply()
						{
								sessionforms = new List<SessionForm>();
								Clear();
						}
						
						public void Clear()
						{
				response = "";
				responsecode = "";
				description = "";
				responseurl = "";
				
				_sessionforms = "";
                // Emptying in place means a list reference a caller already holds is emptied as
                // well.
                sessionforms.Clear();
                
                senddata = "";
                recvdata = "";
						}
						
						public string SessionForms
						{
								get { return _sessionforms; }
								set
								{
										// Each assignment empties the list and refills it, one
										// SessionForm per "Form" chunk returned by
										// Utility.XMLExtractMulti.
										_sessionforms = value;
										sessionforms.Clear();
										try
										{
												List<string> st = Utility.XMLExtractMulti(_sessionforms, "Form");
												// A null result from Utility.XMLExtractMulti leaves
												// the list empty instead of failing.
												if (st != null)
												{
														foreach (string d in st)
														{
																SessionForm sf = new SessionForm();
									        
																// formid and clientid are read as ints through
																// XMLExtractI; formname stays text.
																sf.formid = Utility.XMLExtractI(d, "formid");
																sf.formname = Utility.XMLExtract(d, "formname");
																sf.clientid = Utility.XMLExtractI(d, "clientid");
									        
																sessionforms.Add(sf);
														}
												}
									
												// if the xml parsing blows up, just eat the exception and return whatever we got
						
										}
										catch{}
								}
						}

						internal void DeSerialize(string xml)
						{
								response = Utility.XMLExtract(xml, "response");
								responsecode = Utility.XMLExtract(xml, "responsecode");
								description = Utility.XMLExtract(xml, "description");
								responseurl = Utility.XMLExtract(xml, "responseurl");
						
								// The form records are looked up under the tag "Forms".
								SessionForms = Utility.XMLExtract(xml, "Forms");
						}
				}
				
				/// <summary>
				/// One entry of the forms list.
				/// </summary>
				public class SessionForm
				{
						public int formid;
						public string formname;
						public int clientid;
			
						public SessionForm()
						{
								formid = 0;
								formname = "";
								clientid = 0;
						}
				}



				/// <summary>
				/// Reply to GetFormFieldDefinitions. Each "FormField" record becomes a FormField
				/// object in formfields, which is created once and emptied in place.
				/// </summary>
				public class GetFormFieldDefinitionsReply
				{
						public string response;
						public string responsecode;
						public string description;
						public string responseurl;
						
						public string _formfields;
						public List<FormField> formfields;
						
						public string senddata;
						public string recvdata;
						
						public GetFormFieldDefinitionsReply()
						{
								formfields = new List<FormField>();
								Clear();
						}
						
						public void Clear()
						{
				response = "";
				responsecode = "";
				description = "";
				responseurl = "";
				
				_formfields = "";
                formfields.Clear();
                
                senddata = "";
                recvdata = "";
						}
						
						public string FormFields
						{
								get { return _formfields; }
								set
								{
										_formfields = value;
										// Each assignment empties the existing list before
										// parsing, so a list reference held by a caller sees the
										// new records.
										formfields.Clear();
										try
										{
												List<string> st = Utility.XMLExtractMulti(_formfields, "FormField");
												if (st != null)
												{
														foreach (string d in st)
														{
																FormField ff = new FormField();
																
																// Tag names are passed exactly as the reply spells
																// them, such as "FieldID" and "FormID" next to
																// lower-case names like "field_name". Flag fields go
																// through XMLExtractBool and size and order fields
																// through XMLExtractI.
																ff.fieldid = Utility.XMLExtractI(d, "FieldID");
																ff.formid = Utility.XMLExtractI(d, "FormID");
																ff.field_name = Utility.XMLExtract(d, "field_name");
																ff.alive = Utility.XMLExtractBool(d, "alive");
																ff.data_type = Utility.XMLExtract(d, "data_type");
																ff.required = Utility.XMLExtractBool(d, "required");
																ff.prompt_text = Utility.XMLExtract(d, "prompt_text");
																ff.html_type = Utility.XMLExtract(d, "html_type");
																ff.style = Utility.XMLExtract(d, "style");
																ff.classname = Utility.XMLExtract(d, "classname");
																ff.hint_text = Utility.XMLExtract(d, "hint_text");
																ff.tooltips = Utility.XMLExtract(d, "tooltips");
																ff.description = Utility.XMLExtract(d, "description");
																ff.display_rows = Utility.XMLExtractI(d, "display_rows");
																ff.display_size = Utility.XMLExtractI(d, "display_size");
																ff.maxlen = Utility.XMLExtractI(d, "maxlen");
																ff.value_list = Utility.XMLExtract(d, "value_list");
																ff.default_value = Utility.XMLExtract(d, "default_value");
																ff.case_sensitive = Utility.XMLExtractBool(d, "case_sensitive");
																ff.disabled = Utility.XMLExtractBool(d, "disabled");
																ff.group_type = Utility.XMLExtractI(d, "group_type");
																ff.display_order = Utility.XMLExtractI(d, "display_order");
																ff.paymentgateway = Utility.XMLExtractBool(d, "paymentgateway");
																ff.callback = Utility.XMLExtractBool(d, "callback");
																ff.postback = Utility.XMLExtractBool(d, "postback");
																ff.redirect = Utility.XMLExtractBool(d, "redirect");
																ff.receipt = Utility.XMLExtractBool(d, "receipt");
																ff.taldeto_fieldname = Utility.XMLExtract(d, "taldeto_fieldname");
																ff.html_script = Utility.XMLExtract(d, "html_script");
																ff.validation = Utility.XMLExtract(d, "validation");
																ff.match_fieldname = Utility.XMLExtract(d, "match_fieldname");
																ff.threeds_fieldname = Utility.XMLExtract(d, "threeds_fieldname");
																ff.threeds_enabled = Utility.XMLExtractBool(d, "threeds_enabled");

																formfields.Add(ff);
														}
												}
									
												// if the xml parsing blows up, just eat the exception and return whatever we got
						
										}
										catch{}
								}
						}

						internal void DeSerialize(string xml)
						{
								response = Utility.XMLExtract(xml, "response");
								responsecode = Utility.XMLExtract(xml, "responsecode");
								description = Utility.XMLExtract(xml, "description");
								responseurl = Utility.XMLExtract(xml, "responseurl");
						
								// The field definitions are looked up under the tag "FormFields".
								FormFields = Utility.XMLExtract(xml, "FormFields");
						}
				}
				
				/// <summary>
				/// Definition of one form field as returned by GetFormFieldDefinitions. Text fields
				/// default to empty strings, and numbers and flags to zero or false.
				/// </summary>
				public class FormField
				{
			            public int fieldid;
			            public int formid;
			            public string field_name;
			            public bool alive;
			            public string data_type;
			            public bool required;
			            public string prompt_text;
			            public string html_type;
			            public string style;
			            public string classname;
			            public string hint_text;
			            public string tooltips;
			            public string description;
			            public int display_rows;
			            public int display_size;
			            public int maxlen;
			            public string value_list;
			            public string default_value;
			            public bool case_sensitive;
			            public bool disabled;
			            public int group_type;
			            public int display_order;
			            public bool paymentgateway;
			            public bool callback;
			            public bool postback;
			            public bool redirect;
			            public bool receipt;
			            public string taldeto_fieldname;
			            public string html_script;
			            public string validation;
			            public string match_fieldname;
			            public string threeds_fieldname;
			            public bool threeds_enabled;
			
						public FormField()
						{
				            fieldid = 0;
				            formid = 0;
				            field_name = "";
				            data_type = "";
				            required = false;
				            prompt_text = "";
				            html_type = "";
				            style = "";
				            classname = "";
				            hint_text = "";
				            tooltips = "";
				            description = "";
				            display_rows = 0;
				            display_size = 0;
				            maxlen = 0;
				            value_list = "";
				            default_value = "";
				            case_sensitive = false;
				            disabled = false;
				            group_type = 0;
				            display_order = 0;
				            paymentgateway = false;
				            callback = false;
				            postback = false;
				            redirect = false;
				            receipt = false;
				            taldeto_fieldname = "";
				            html_script = "";
				            validation = "";
				            match_fieldname = "";
				            threeds_fieldname = "";
				            threeds_enabled = false;
						}
				}
				
				
				
				
				
				/// <summary>
				/// Reply to GetSessionFormFieldStateList. Each "State" record becomes a FormState
				/// with an abbreviation and a name.
				/// </summary>
				public class GetSessionFormFieldStateListReply
				{
						public string response;
						public string responsecode;
						public string description;
						public string responseurl;
						
						public string _states;
						public List<FormState> states;
						
						public string senddata;
						public string recvdata;
						
						public GetSessionFormFieldStateListReply()
						{
								states = new List<FormState>();
								Clear();
						}
						
						public void Clear()
						{
								response = "";
								responsecode = "";
								description = "";
								responseurl = "";

								_states = "";
								states.Clear();

								senddata = "";
								recvdata = "";
						}
						
						public string States
						{
								get { return _states; }
								set
								{
										_states = value;
										states.Clear();
										try
										{
												// The record tag "State" also names the inner
												// element that holds the state name, which is why
												// the name lookup below starts after the record's
												// first '>'.
												List<string> st = Utility.XMLExtractMulti(_states, "State");
												if (st != null)
												{
														foreach (string d in st)
														{
																FormState fs = new FormState();
																
							                                    // In each State element the abbreviation is read
							                                    // from ABBR and the name from a nested State
							                                    // element, searched for after the record's own
							                                    // open tag.
							                                    fs.abbr = Utility.XMLExtract(d, "ABBR");
							                                    // For d = "<State><ABBR>NY</ABBR><State>New
							                                    // York</State></State>", the first '>' is at index
							                                    // 6, so the search starts at index 7 and finds the
							                                    // inner element. If d has no '>', IndexOf returns -1
							                                    // and the whole string is searched.
							                                    fs.state = Utility.XMLExtract(d.Substring(d.IndexOf('>') + 1), "State");
																
																states.Add(fs);
														}
												}
									
												// if the xml parsing blows up, just eat the exception and return whatever we got
						
										}
										catch{}
								}
						}

						internal void DeSerialize(string xml)
						{
								response = Utility.XMLExtract(xml, "response");
								responsecode = Utility.XMLExtract(xml, "responsecode");
								description = Utility.XMLExtract(xml, "description");
								responseurl = Utility.XMLExtract(xml, "responseurl");
						
								// The state records are looked up under the tag "States".
								States = Utility.XMLExtract(xml, "States");
						}
				}
				
				public class FormState
				{
			            public string abbr;
			            public string state;
			
						public FormState()
						{
				            abbr = "";
				            state = "";
						}
				}




				/// <summary>
				/// Reply to GetSessionFormFieldCountryList. Each "Country" record becomes a
				/// FormCountry.
				/// </summary>
				public class GetSessionFormFieldCountryListReply
				{
						public string response;
						public string responsecode;
						public string description;
						public string responseurl;
						
						public string _countries;
						public List<FormCountry> countries;
						
						public string senddata;
						public string recvdata;
						
						public GetSessionFormFieldCountryListReply()
						{
								countries = new List<FormCountry>();
								Clear();
						}
						
						public void Clear()
						{
								response = "";
								responsecode = "";
								description = "";
								responseurl = "";
				
								_countries = "";
				                countries.Clear();
				                
				                senddata = "";
				                recvdata = "";
						}
						
						public string Countries
						{
								get { return _countries; }
								set
								{
										_countries = value;
										countries.Clear();
										try
										{
												// Each chunk supplies four values read by their
												// mixed-case tag names: CountryName, CCode, CCode3
												// and IsoCode.
												List<string> st = Utility.XMLExtractMulti(_countries, "Country");
												if (st != null)
												{
														foreach (string d in st)
														{
																FormCountry fc = new FormCountry();
																
							                                    fc.countryname = Utility.XMLExtract(d, "CountryName");
							                                    fc.ccode = Utility.XMLExtract(d, "CCode");
							                                    fc.ccode3 = Utility.XMLExtract(d, "CCode3");
							                                    fc.isocode = Utility.XMLExtract(d, "IsoCode");
																
																countries.Add(fc);
														}
												}
									
												// if the xml parsing blows up, just eat the exception and return whatever we got
						
										}
										catch{}
								}
						}

						internal void DeSerialize(string xml)
						{
								response = Utility.XMLExtract(xml, "response");
								responsecode = Utility.XMLExtract(xml, "responsecode");
								description = Utility.XMLExtract(xml, "description");
								responseurl = Utility.XMLExtract(xml, "responseurl");
						
								// The country records are looked up under the tag "Countries".
								Countries = Utility.XMLExtract(xml, "Countries");
						}
				}
				
				/// <summary>
				/// One entry of the country list.
				/// </summary>
				public class FormCountry
				{
			            public string countryname;
			            public string ccode;
			            public string ccode3;
			            public string isocode;
			
						public FormCountry()
						{
				            countryname = "";
				            ccode = "";
				            ccode3 = "";
				            isocode = "";
						}
				}
				
				
				
				
				
				/// <summary>
				/// Builds a link string without making any network call. SessionId is inserted
				/// without URL encoding, and a null SessionId leaves the URL ending in
				/// "sessionid=".
				/// </summary>
				public string ShowSessionURL(string SessionId)
				{
						return statsURL + "/soft/showsession.asp" + "?sessionid=" + (SessionId);
				}







				/// <summary>
				/// Shows the pattern every posting operation follows: build the URL and body, post,
				/// copy the raw text in debug mode, then either copy the transport's status or
				/// parse the reply. A timeout of 0 becomes 60, while any other value, negative ones
				/// included, is passed on unchanged.
				/// </summary>
				public CancelSessionReply CancelSession(CancelSessionRequest request, int timeout = 60)
				{
						CancelSessionReply reply = new CancelSessionReply();
				
						string url = statsURL + CancelSessionBaseUrl;
						string postdata = request.Serialize();
						if (timeout == 0)
								timeout = 60;
						
						HttpPostReply httpReply = Utility.HttpPost(url, postdata, timeout, Proxy, UsePreconfigProxy);
						// The raw text is copied before the success check, so in debug mode even
						// failed calls return what was sent and received.
						if (debug)
						{
								reply.senddata = httpReply.senddata;
								reply.recvdata = httpReply.recvdata;
						}
			
						// The check trims and ignores case, so " success " counts as success. On
						// failure only the four status fields are set, and every typed field stays
						// as Clear left it.
						if (httpReply.response.Trim().ToUpper() != "SUCCESS")
						{
								reply.response = httpReply.response;
								reply.responsecode = httpReply.responsecode;
								reply.description = httpReply.description;
								reply.responseurl = httpReply.responseurl;
								return reply;
						}
			
						// Parses the same recvdata text that debug mode copies onto the reply.
						reply.DeSerialize(httpReply.recvdata);
						return reply;
				}



				/// <summary>
				/// Matches CancelSession except that the post is awaited through
				/// Utility.HttpPostAsync. Without ConfigureAwait, the rest of the method resumes on
				/// the captured synchronization context, if there is one.
				/// </summary>
				public async Task<CancelSessionReply> CancelSessionAsync(CancelSessionRequest request, int timeout = 60)
				{
						CancelSessionReply reply = new CancelSessionReply();
				
						string url = statsURL + CancelSessionBaseUrl;
						string postdata = request.Serialize();
						if (timeout == 0)
								timeout = 60;
						
						HttpPostReply httpReply = await Utility.HttpPostAsync(url, postdata, timeout, Proxy, UsePreconfigProxy);
						if (debug)
						{
								reply.senddata = httpReply.senddata;
								reply.recvdata = httpReply.recvdata;
						}
			
						if (httpReply.response.Trim().ToUpper() != "SUCCESS")
						{
								reply.response = httpReply.response;
								reply.responsecode = httpReply.responsecode;
								reply.description = httpReply.description;
								reply.responseurl = httpReply.responseurl;
								return reply;
						}
			
						reply.DeSerialize(httpReply.recvdata);
						return reply;
				}


				/// <summary>
				/// Same flow as CancelSession, posting a DestroySessionRequest body to
				/// DestroySessionBaseUrl.
				/// </summary>
				public DestroySessionReply DestroySession(DestroySessionRequest request, int timeout = 60)
				{
						DestroySessionReply reply = new DestroySessionReply();
				
						string url = statsURL + DestroySessionBaseUrl;
						string postdata = request.Serialize();
						if (timeout == 0)
								timeout = 60;
						
						HttpPostReply httpReply = Utility.HttpPost(url, postdata, timeout, Proxy, UsePreconfigProxy);
						if (debug)
						{
								reply.senddata = httpReply.senddata;
								reply.recvdata = httpReply.recvdata;
						}
			
						if (httpReply.response.Trim().ToUpper() != "SUCCESS")
						{
								reply.response = httpReply.response;
								reply.responsecode = httpReply.responsecode;
								reply.description = httpReply.description;
								reply.responseurl = httpReply.responseurl;
								return reply;
						}
			
						reply.DeSerialize(httpReply.recvdata);
						return reply;
				}



				/// <summary>
				/// Awaiting form of DestroySession, with the same timeout default and the same
				/// success check.
				/// </summary>
				public async Task<DestroySessionReply> DestroySessionAsync(DestroySessionRequest request, int timeout = 60)
				{
						DestroySessionReply reply = new DestroySessionReply();
				
						string url = statsURL + DestroySessionBaseUrl;
						string postdata = request.Serialize();
						if (timeout == 0)
								timeout = 60;
						
						HttpPostReply httpReply = await Utility.HttpPostAsync(url, postdata, timeout, Proxy, UsePreconfigProxy);
						if (debug)
						{
								reply.senddata = httpReply.senddata;
								reply.recvdata = httpReply.recvdata;
						}
			
						if (httpReply.response.Trim().ToUpper() != "SUCCESS")
						{
								reply.response = httpReply.response;
								reply.responsecode = httpReply.responsecode;
								reply.description = httpReply.description;
								reply.responseurl = httpReply.responseurl;
								return reply;
						}
			
						reply.DeSerialize(httpReply.recvdata);
						return reply;
				}


				//returns reply.sessionid
				public CreateSessionReply CreateSession(CreateSessionRequest request, int timeout = 60)
				{
						// After a successful transport step, the new session's id is found in
						// reply.sessionid. On failure that field stays empty and only the status
						// fields are set.
						CreateSessionReply reply = new CreateSessionReply();
				
						string url = statsURL + CreateSessionBaseUrl;
						string postdata = request.Serialize();
						if (timeout == 0)
								timeout = 60;
						
						HttpPostReply httpReply = Utility.HttpPost(url, postdata, timeout, Proxy, UsePreconfigProxy);
						if (debug)
						{
								reply.senddata = httpReply.senddata;
								reply.recvdata = httpReply.recvdata;
						}
			
						if (httpReply.response.Trim().ToUpper() != "SUCCESS")
						{
								reply.response = httpReply.response;
								reply.responsecode = httpReply.responsecode;
								reply.description = httpReply.description;
								reply.responseurl = httpReply.responseurl;
								return reply;
						}
			
						reply.DeSerialize(httpReply.recvdata);
						return reply;
				}

				//returns reply.sessionid
				public async Task<CreateSessionReply> CreateSessionAsync(CreateSessionRequest request, int timeout = 60)
				{
						// Awaiting form of CreateSession, posting to the same path with the same
						// body.
						CreateSessionReply reply = new CreateSessionReply();
				
						string url = statsURL + CreateSessionBaseUrl;
						string postdata = request.Serialize();
						if (timeout == 0)
								timeout = 60;
						
						HttpPostReply httpReply = await Utility.HttpPostAsync(url, postdata, timeout, Proxy, UsePreconfigProxy);
						if (debug)
						{
								reply.senddata = httpReply.senddata;
								reply.recvdata = httpReply.recvdata;
						}
			
						if (httpReply.response.Trim().ToUpper() != "SUCCESS")
						{
								reply.response = httpReply.response;
								reply.responsecode = httpReply.responsecode;
								reply.description = httpReply.description;
								reply.responseurl = httpReply.responseurl;
								return reply;
						}
			
						reply.DeSerialize(httpReply.recvdata);
						return reply;
				}


				/// <summary>
				/// Unlike the other operations, a timeout of 0 is not replaced with 60 here and
				/// reaches Utility.HttpPost unchanged.
				/// </summary>
				public CheckSessionReply CheckSession(CheckSessionRequest request, int timeout = 60)
				{
						CheckSessionReply reply = new CheckSessionReply();
				
						string url = statsURL + CheckSessionBaseUrl;
						string postdata = request.Serialize();
						
						HttpPostReply httpReply = Utility.HttpPost(url, postdata, timeout, Proxy, UsePreconfigProxy);
						if (debug)
						{
								reply.senddata = httpReply.senddata;
								reply.recvdata = httpReply.recvdata;
						}
			
						if (httpReply.response.Trim().ToUpper() != "SUCCESS")
						{
								reply.response = httpReply.response;
								reply.responsecode = httpReply.responsecode;
								reply.description = httpReply.description;
								reply.responseurl = httpReply.responseurl;
								return reply;
						}
			
						reply.DeSerialize(httpReply.recvdata);
						return reply;
				}


				/// <summary>
				/// Awaiting form of CheckSession, which likewise passes a timeout of 0 through
				/// unchanged.
				/// </summary>
				public async Task<CheckSessionReply> CheckSessionAsync(CheckSessionRequest request, int timeout = 60)
				{
						CheckSessionReply reply = new CheckSessionReply();
				
						string url = statsURL + CheckSessionBaseUrl;
						string postdata = request.Serialize();
						
						HttpPostReply httpReply = await Utility.HttpPostAsync(url, postdata, timeout, Proxy, UsePreconfigProxy);
						if (debug)
						{
								reply.senddata = httpReply.senddata;
								reply.recvdata = httpReply.recvdata;
						}
			
						if (httpReply.response.Trim().ToUpper() != "SUCCESS")
						{
								reply.response = httpReply.response;
								reply.responsecode = httpReply.responsecode;
								reply.description = httpReply.description;
								reply.responseurl = httpReply.responseurl;
								return reply;
						}
			
						reply.DeSerialize(httpReply.recvdata);
						return reply;
				}


				/// <summary>
				/// On success, SendSessionReply.DeSerialize always fills email_result and
				/// sms_result. On a transport failure both stay null, so callers need to check for
				/// null before reading them.
				/// </summary>
				public SendSessionReply SendSession(SendSessionRequest request, int timeout = 60)
				{
						SendSessionReply reply = new SendSessionReply();
				
						string url = statsURL + SendSessionBaseUrl;
						string postdata = request.Serialize();
						if (timeout == 0)
								timeout = 60;
						
						HttpPostReply httpReply = Utility.HttpPost(url, postdata, timeout, Proxy, UsePreconfigProxy);
						if (debug)
						{
								reply.senddata = httpReply.senddata;
								reply.recvdata = httpReply.recvdata;
						}
			
						if (httpReply.response.Trim().ToUpper() != "SUCCESS")
						{
								reply.response = httpReply.response;
								reply.responsecode = httpReply.responsecode;
								reply.description = httpReply.description;
								reply.responseurl = httpReply.responseurl;
								return reply;
						}
			
						reply.DeSerialize(httpReply.recvdata);
						return reply;
				}


				/// <summary>
				/// Awaiting form of SendSession, with the same null results when the transport step
				/// fails.
				/// </summary>
				public async Task<SendSessionReply> SendSessionAsync(SendSessionRequest request, int timeout = 60)
				{
						SendSessionReply reply = new SendSessionReply();
				
						string url = statsURL + SendSessionBaseUrl;
						string postdata = request.Serialize();
						if (timeout == 0)
								timeout = 60;
						
						HttpPostReply httpReply = await Utility.HttpPostAsync(url, postdata, timeout, Proxy, UsePreconfigProxy);
						if (debug)
						{
								reply.senddata = httpReply.senddata;
								reply.recvdata = httpReply.recvdata;
						}
			
						if (httpReply.response.Trim().ToUpper() != "SUCCESS")
						{
								reply.response = httpReply.response;
								reply.responsecode = httpReply.responsecode;
								reply.description = httpReply.description;
								reply.responseurl = httpReply.responseurl;
								return reply;
						}
			
						reply.DeSerialize(httpReply.recvdata);
						return reply;
				}




				/// <summary>
				/// Posts the body from SearchSessionsRequest.Serialize, which carries the criteria
				/// as XML. On success the returned records are split into reply.sessions.
				/// </summary>
				public SearchSessionsReply SearchSessions(SearchSessionsRequest request, int timeout = 60)
				{
						SearchSessionsReply reply = new SearchSessionsReply();
				
						string url = statsURL + SearchSessionsBaseUrl;
						string postdata = request.Serialize();
						if (timeout == 0)
								timeout = 60;
						
						HttpPostReply httpReply = Utility.HttpPost(url, postdata, timeout, Proxy, UsePreconfigProxy);
						if (debug)
						{
								reply.senddata = httpReply.senddata;
								reply.recvdata = httpReply.recvdata;
						}
			
						if (httpReply.response.Trim().ToUpper() != "SUCCESS")
						{
								reply.response = httpReply.response;
								reply.responsecode = httpReply.responsecode;
								reply.description = httpReply.description;
								reply.responseurl = httpReply.responseurl;
								return reply;
						}
			
						reply.DeSerialize(httpReply.recvdata);
						return reply;
				}


				/// <summary>
				/// Awaiting form of SearchSessions. Records come back parsed the same way, through
				/// the Sessions property setter.
				/// </summary>
				public async Task<SearchSessionsReply> SearchSessionsAsync(SearchSessionsRequest request, int timeout = 60)
				{
						SearchSessionsReply reply = new SearchSessionsReply();
				
						string url = statsURL + SearchSessionsBaseUrl;
						string postdata = request.Serialize();
						if (timeout == 0)
								timeout = 60;
						
						HttpPostReply httpReply = await Utility.HttpPostAsync(url, postdata, timeout, Proxy, UsePreconfigProxy);
						if (debug)
						{
								reply.senddata = httpReply.senddata;
								reply.recvdata = httpReply.recvdata;
						}
			
						if (httpReply.response.Trim().ToUpper() != "SUCCESS")
						{
								reply.response = httpReply.response;
								reply.responsecode = httpReply.responsecode;
								reply.description = httpReply.description;
								reply.responseurl = httpReply.responseurl;
								return reply;
						}
			
						reply.DeSerialize(httpReply.recvdata);
						return reply;
				}




				/// <summary>
				/// On success, reply.fields maps each returned field name to its value, with a
				/// repeated name keeping its last value.
				/// </summary>
				public GetSessionFieldsReply GetSessionFields(GetSessionFieldsRequest request, int timeout = 60)
				{
						GetSessionFieldsReply reply = new GetSessionFieldsReply();
				
						string url = statsURL + GetSessionFieldsBaseUrl;
						string postdata = request.Serialize();
						if (timeout == 0)
								timeout = 60;
						
						HttpPostReply httpReply = Utility.HttpPost(url, postdata, timeout, Proxy, UsePreconfigProxy);
						if (debug)
						{
								reply.senddata = httpReply.senddata;
								reply.recvdata = httpReply.recvdata;
						}
			
						if (httpReply.response.Trim().ToUpper() != "SUCCESS")
						{
								reply.response = httpReply.response;
								reply.responsecode = httpReply.responsecode;
								reply.description = httpReply.description;
								reply.responseurl = httpReply.responseurl;
								return reply;
						}
			
						reply.DeSerialize(httpReply.recvdata);
						return reply;
				}


				/// <summary>
				/// Awaiting form of GetSessionFields, posting to the same web-service method.
				/// </summary>
				public async Task<GetSessionFieldsReply> GetSessionFieldsAsync(GetSessionFieldsRequest request, int timeout = 60)
				{
						GetSessionFieldsReply reply = new GetSessionFieldsReply();
				
						string url = statsURL + GetSessionFieldsBaseUrl;
						string postdata = request.Serialize();
						if (timeout == 0)
								timeout = 60;
						
						HttpPostReply httpReply = await Utility.HttpPostAsync(url, postdata, timeout, Proxy, UsePreconfigProxy);
						if (debug)
						{
								reply.senddata = httpReply.senddata;
								reply.recvdata = httpReply.recvdata;
						}
			
						if (httpReply.response.Trim().ToUpper() != "SUCCESS")
						{
								reply.response = httpReply.response;
								reply.responsecode = httpReply.responsecode;
								reply.description = httpReply.description;
								reply.responseurl = httpReply.responseurl;
								return reply;
						}
			
						reply.DeSerialize(httpReply.recvdata);
						return reply;
				}




				/// <summary>
				/// The body carries only sessionid and amount, so this post sends no credentials.
				/// </summary>
				public SpawnSessionReply SpawnSession(SpawnSessionRequest request, int timeout = 60)
				{
						SpawnSessionReply reply = new SpawnSessionReply();
				
						string url = statsURL + SpawnSessionBaseUrl;
						string postdata = request.Serialize();
						if (timeout == 0)
								timeout = 60;
						
						HttpPostReply httpReply = Utility.HttpPost(url, postdata, timeout, Proxy, UsePreconfigProxy);
						if (debug)
						{
								reply.senddata = httpReply.senddata;
								reply.recvdata = httpReply.recvdata;
						}
			
						if (httpReply.response.Trim().ToUpper() != "SUCCESS")
						{
								reply.response = httpReply.response;
								reply.responsecode = httpReply.responsecode;
								reply.description = httpReply.description;
								reply.responseurl = httpReply.responseurl;
								return reply;
						}
			
						reply.DeSerialize(httpReply.recvdata);
						return reply;
				}


				/// <summary>
				/// Awaiting form of SpawnSession; the new id is found in reply.sessionid after
				/// success.
				/// </summary>
				public async Task<SpawnSessionReply> SpawnSessionAsync(SpawnSessionRequest request, int timeout = 60)
				{
						SpawnSessionReply reply = new SpawnSessionReply();
				
						string url = statsURL + SpawnSessionBaseUrl;
						string postdata = request.Serialize();
						if (timeout == 0)
								timeout = 60;
						
						HttpPostReply httpReply = await Utility.HttpPostAsync(url, postdata, timeout, Proxy, UsePreconfigProxy);
						if (debug)
						{
								reply.senddata = httpReply.senddata;
								reply.recvdata = httpReply.recvdata;
						}
			
						if (httpReply.response.Trim().ToUpper() != "SUCCESS")
						{
								reply.response = httpReply.response;
								reply.responsecode = httpReply.responsecode;
								reply.description = httpReply.description;
								reply.responseurl = httpReply.responseurl;
								return reply;
						}
			
						reply.DeSerialize(httpReply.recvdata);
						return reply;
				}



				/// <summary>
				/// Makes no request and has no timeout; it only returns statsURL plus a fixed
				/// multisession path and a query string. Each value passes through
				/// Utility.UrlEncode, and a null sessionid or amount goes to UrlEncode as null.
				/// </summary>
				public string MultiSession(MultiSessionRequest request)
				{
						string url = statsURL + "/soft/multisession.asp";
						
						string s = "";
						s += "sessionid=" + Utility.UrlEncode(request.sessionid);
						s += "&amount=" + Utility.UrlEncode(request.amount);

						return url + "?" + s;
				}



				/// <summary>
				/// On success, each Form record becomes a SessionForm in reply.sessionforms.
				/// </summary>
				public GetSessionFormsListReply GetSessionFormsList(GetSessionFormsListRequest request, int timeout = 60)
				{
						GetSessionFormsListReply reply = new GetSessionFormsListReply();
				
						string url = statsURL + GetSessionFormsListBaseUrl;
						string postdata = request.Serialize();
						if (timeout == 0)
								timeout = 60;
						
						HttpPostReply httpReply = Utility.HttpPost(url, postdata, timeout, Proxy, UsePreconfigProxy);
						if (debug)
						{
								reply.senddata = httpReply.senddata;
								reply.recvdata = httpReply.recvdata;
						}
			
						if (httpReply.response.Trim().ToUpper() != "SUCCESS")
						{
								reply.response = httpReply.response;
								reply.responsecode = httpReply.responsecode;
								reply.description = httpReply.description;
								reply.responseurl = httpReply.responseurl;
								return reply;
						}
			
						reply.DeSerialize(httpReply.recvdata);
						return reply;
				}


				/// <summary>
				/// Awaiting form of GetSessionFormsList, using the same path and parsing.
				/// </summary>
				public async Task<GetSessionFormsListReply> GetSessionFormsListAsync(GetSessionFormsListRequest request, int timeout = 60)
				{
						GetSessionFormsListReply reply = new GetSessionFormsListReply();
				
						string url = statsURL + GetSessionFormsListBaseUrl;
						string postdata = request.Serialize();
						if (timeout == 0)
								timeout = 60;
						
						HttpPostReply httpReply = await Utility.HttpPostAsync(url, postdata, timeout, Proxy, UsePreconfigProxy);
						if (debug)
						{
								reply.senddata = httpReply.senddata;
								reply.recvdata = httpReply.recvdata;
						}
			
						if (httpReply.response.Trim().ToUpper() != "SUCCESS")
						{
								reply.response = httpReply.response;
								reply.responsecode = httpReply.responsecode;
								reply.description = httpReply.description;
								reply.responseurl = httpReply.responseurl;
								return reply;
						}
			
						reply.DeSerialize(httpReply.recvdata);
						return reply;
				}




				/// <summary>
				/// On success, reply.formfields holds one FormField per FormField record, in the
				/// order they appear in the reply.
				/// </summary>
				public GetFormFieldDefinitionsReply GetFormFieldDefinitions(GetFormFieldDefinitionsRequest request, int timeout = 60)
				{
						GetFormFieldDefinitionsReply reply = new GetFormFieldDefinitionsReply();
				
						string url = statsURL + GetFormFieldDefinitionsBaseUrl;
						string postdata = request.Serialize();
						if (timeout == 0)
								timeout = 60;
						
						HttpPostReply httpReply = Utility.HttpPost(url, postdata, timeout, Proxy, UsePreconfigProxy);
						if (debug)
						{
								reply.senddata = httpReply.senddata;
								reply.recvdata = httpReply.recvdata;
						}
			
						if (httpReply.response.Trim().ToUpper() != "SUCCESS")
						{
								reply.response = httpReply.response;
								reply.responsecode = httpReply.responsecode;
								reply.description = httpReply.description;
								reply.responseurl = httpReply.responseurl;
								return reply;
						}
			
						reply.DeSerialize(httpReply.recvdata);
						return reply;
				}


				/// <summary>
				/// Awaiting form of GetFormFieldDefinitions, using the same path and parsing.
				/// </summary>
				public async Task<GetFormFieldDefinitionsReply> GetFormFieldDefinitionsAsync(GetFormFieldDefinitionsRequest request, int timeout = 60)
				{
						GetFormFieldDefinitionsReply reply = new GetFormFieldDefinitionsReply();
				
						string url = statsURL + GetFormFieldDefinitionsBaseUrl;
						string postdata = request.Serialize();
						if (timeout == 0)
								timeout = 60;
						
						HttpPostReply httpReply = await Utility.HttpPostAsync(url, postdata, timeout, Proxy, UsePreconfigProxy);
						if (debug)
						{
								reply.senddata = httpReply.senddata;
								reply.recvdata = httpReply.recvdata;
						}
			
						if (httpReply.response.Trim().ToUpper() != "SUCCESS")
						{
								reply.response = httpReply.response;
								reply.responsecode = httpReply.responsecode;
								reply.description = httpReply.description;
								reply.responseurl = httpReply.responseurl;
								return reply;
						}
			
						reply.DeSerialize(httpReply.recvdata);
						return reply;
				}



				/// <summary>
				/// Sends only credentials. On success, reply.states is filled through the States
				/// property setter.
				/// </summary>
				public GetSessionFormFieldStateListReply GetSessionFormFieldStateList(GetSessionFormsFieldStateListRequest request, int timeout = 60)
				{
						GetSessionFormFieldStateListReply reply = new GetSessionFormFieldStateListReply();
				
						string url = statsURL + GetSessionFormFieldStateListBaseUrl;
						string postdata = request.Serialize();
						if (timeout == 0)
								timeout = 60;
						
						HttpPostReply httpReply = Utility.HttpPost(url, postdata, timeout, Proxy, UsePreconfigProxy);
						if (debug)
						{
								reply.senddata = httpReply.senddata;
								reply.recvdata = httpReply.recvdata;
						}
			
						if (httpReply.response.Trim().ToUpper() != "SUCCESS")
						{
								reply.response = httpReply.response;
								reply.responsecode = httpReply.responsecode;
								reply.description = httpReply.description;
								reply.responseurl = httpReply.responseurl;
								return reply;
						}
			
						reply.DeSerialize(httpReply.recvdata);
						return reply;
				}


				/// <summary>
				/// Awaiting form of GetSessionFormFieldStateList.
				/// </summary>
				public async Task<GetSessionFormFieldStateListReply> GetSessionFormFieldStateListAsync(GetSessionFormsFieldStateListRequest request, int timeout = 60)
				{
						GetSessionFormFieldStateListReply reply = new GetSessionFormFieldStateListReply();
				
						string url = statsURL + GetSessionFormFieldStateListBaseUrl;
						string postdata = request.Serialize();
						if (timeout == 0)
								timeout = 60;
						
						HttpPostReply httpReply = await Utility.HttpPostAsync(url, postdata, timeout, Proxy, UsePreconfigProxy);
						if (debug)
						{
								reply.senddata = httpReply.senddata;
								reply.recvdata = httpReply.recvdata;
						}
			
						if (httpReply.response.Trim().ToUpper() != "SUCCESS")
						{
								reply.response = httpReply.response;
								reply.responsecode = httpReply.responsecode;
								reply.description = httpReply.description;
								reply.responseurl = httpReply.responseurl;
								return reply;
						}
			
						reply.DeSerialize(httpReply.recvdata);
						return reply;
				}



				/// <summary>
				/// Sends only credentials. On success, reply.countries is filled through the
				/// Countries property setter.
				/// </summary>
				public GetSessionFormFieldCountryListReply GetSessionFormFieldCountryList(GetSessionFormsFieldCountryListRequest request, int timeout = 60)
				{
						GetSessionFormFieldCountryListReply reply = new GetSessionFormFieldCountryListReply();
				
						string url = statsURL + GetSessionFormFieldCountryListBaseUrl;
						string postdata = request.Serialize();
						if (timeout == 0)
								timeout = 60;
						
						HttpPostReply httpReply = Utility.HttpPost(url, postdata, timeout, Proxy, UsePreconfigProxy);
						if (debug)
						{
								reply.senddata = httpReply.senddata;
								reply.recvdata = httpReply.recvdata;
						}
			
						if (httpReply.response.Trim().ToUpper() != "SUCCESS")
						{
								reply.response = httpReply.response;
								reply.responsecode = httpReply.responsecode;
								reply.description = httpReply.description;
								reply.responseurl = httpReply.responseurl;
								return reply;
						}
			
						reply.DeSerialize(httpReply.recvdata);
						return reply;
				}


				/// <summary>
				/// Awaiting form of GetSessionFormFieldCountryList, the last operation of the
				/// class, following the same success check as the others.
				/// </summary>
				public async Task<GetSessionFormFieldCountryListReply> GetSessionFormFieldCountryListAsync(GetSessionFormsFieldCountryListRequest request, int timeout = 60)
				{
						GetSessionFormFieldCountryListReply reply = new GetSessionFormFieldCountryListReply();
				
						string url = statsURL + GetSessionFormFieldCountryListBaseUrl;
						string postdata = request.Serialize();
						if (timeout == 0)
								timeout = 60;
						
						HttpPostReply httpReply = await Utility.HttpPostAsync(url, postdata, timeout, Proxy, UsePreconfigProxy);
						if (debug)
						{
								reply.senddata = httpReply.senddata;
								reply.recvdata = httpReply.recvdata;
						}
			
						if (httpReply.response.Trim().ToUpper() != "SUCCESS")
						{
								reply.response = httpReply.response;
								reply.responsecode = httpReply.responsecode;
								reply.description = httpReply.description;
								reply.responseurl = httpReply.responseurl;
								return reply;
						}
			
						reply.DeSerialize(httpReply.recvdata);
						return reply;
				}


		}
}

// Stand-in of the Welririx platform: events and their handlers (coded formulas), kept in CORE.EVTHANDLER.
using System.Collections;
using System.Data;
using Welririx.Core.Business;
using Welririx.Inventory;

namespace Welririx.Core.Business
{
	public interface IEventHandler : IComponent
	{
		int HandlerKey { get; set; }
		string HandlerDisplayName { get; set; }
	}

	public interface IEventHandlerCollection : IComponent, IEnumerable
	{
	}

	public interface IWelririxEvent : IComponent
	{
		string ProductFamilyName { get; set; }
		string BusinessObjectName { get; set; }
		string Name { get; set; }
		/// <summary>The handlers of this event.</summary>
		IEventHandlerCollection AssociatedEvents { get; }
	}
}

namespace Welririx.Core.Events
{
	/// <summary>An event named by product family, business object and name ("Inventory", "StockInformation", "AuditAddCriteria").</summary>
	public class WelririxEvent : Component, IWelririxEvent
	{
		EventHandlerCollection handlers;

		public string ProductFamilyName { get; set; }
		public string BusinessObjectName { get; set; }
		public string Name { get; set; }

		public WelririxEvent()
		{
			Clear();
		}

		public IEventHandlerCollection AssociatedEvents
		{
			get
			{
				if (handlers == null) handlers = new EventHandlerCollection { CurrentUser = CurrentUser };
				handlers.ProductFamilyName = ProductFamilyName;
				handlers.BusinessObjectName = BusinessObjectName;
				handlers.EventName = Name;
				return handlers;
			}
		}

		public override Result Load() { return Result.Success; }

		public override Result Clear()
		{
			ProductFamilyName = "";
			BusinessObjectName = "";
			Name = "";
			handlers = null;
			return Result.Success;
		}
	}

	/// <summary>A handler (coded formula) of an event; the key-1 row is "none".</summary>
	public class EventHandler : Component, IEventHandler
	{
		public int HandlerKey { get; set; }
		public string HandlerDisplayName { get; set; }
		public string ProductFamilyName { get; set; }
		public string BusinessObjectName { get; set; }
		public string EventName { get; set; }

		public EventHandler()
		{
			Clear();
		}

		public override Result Clear()
		{
			HandlerKey = 1;
			HandlerDisplayName = "";
			IsDeleted = 0;
			return Result.Success;
		}

		public override Result LoadByKey()
		{
			return Db.LoadRow(this, "SELECT * FROM CORE.EVTHANDLER WHERE HANDLERKEY = @KEY", Fill, "@KEY", HandlerKey);
		}

		/// <summary>By display name within the handler's event.</summary>
		public override Result LoadByID()
		{
			return Db.LoadRow(this, "SELECT * FROM CORE.EVTHANDLER WHERE DISPLAYNAME = @NAME AND DELETED = @DELETED AND HANDLERKEY > 1"
				+ " AND FAMILY = @FAMILY AND OBJECTNAME = @OBJECT AND EVENTNAME = @EVENT ORDER BY HANDLERKEY", Fill, "@NAME", (HandlerDisplayName ?? "").Trim(), "@DELETED", IsDeleted,
				"@FAMILY", ProductFamilyName, "@OBJECT", BusinessObjectName, "@EVENT", EventName);
		}

		public override Result Delete()
		{
			Result result = Db.Exec(this, "UPDATE CORE.EVTHANDLER SET DELETED = 1 WHERE HANDLERKEY = @KEY", "@KEY", HandlerKey);
			if (result.IsSuccess) IsDeleted = 1;
			return result;
		}

		internal void Fill(DataRow row)
		{
			HandlerKey = Db.Int(row, "HANDLERKEY");
			HandlerDisplayName = Db.Str(row, "DISPLAYNAME");
			ProductFamilyName = Db.Str(row, "FAMILY");
			BusinessObjectName = Db.Str(row, "OBJECTNAME");
			EventName = Db.Str(row, "EVENTNAME");
			IsDeleted = Db.Int(row, "DELETED");
		}
	}

	/// <summary>The live handlers of one event.</summary>
	public class EventHandlerCollection : ComponentCollection, IEventHandlerCollection
	{
		public string ProductFamilyName { get; set; }
		public string BusinessObjectName { get; set; }
		public string EventName { get; set; }

		protected override IComponent CreateChild() { return new EventHandler { CurrentUser = CurrentUser }; }

		protected override int KeyOf(IComponent child) { return ((IEventHandler)child).HandlerKey; }

		public override Result Load()
		{
			Items.Clear();
			DataTable table;
			Result result = Db.Query(this, "SELECT * FROM CORE.EVTHANDLER WHERE FAMILY = @FAMILY AND OBJECTNAME = @OBJECT AND EVENTNAME = @EVENT"
				+ " AND DELETED = 0 AND HANDLERKEY > 1 ORDER BY DISPLAYNAME", out table,
				"@FAMILY", ProductFamilyName ?? "", "@OBJECT", BusinessObjectName ?? "", "@EVENT", EventName ?? "");
			foreach (DataRow row in table.Rows)
			{
				EventHandler handler = (EventHandler)CreateChild();
				handler.Fill(row);
				Items.Add(handler);
			}
			return result;
		}
	}
}

using System.Collections.Generic;
using Xunit;
using ZedData;

namespace Suite.Tests.Core
{
	public class ZedDataTests
	{
		public class Widget : ZedDataObject { }

		public class Tagged : ZedDataObject
		{
			public ZedListPlaceHolder<IZedDataObject> Tags;
		}

		class Counter : IZedSequencer
		{
			int next = 100;
			public void SetNextId(IZedDataObject obj) { obj.Id = next++; }
		}

		class ListLoader : IZedLoader<IList<Widget>>
		{
			public IList<Widget> Items = new List<Widget>();
			public IList<Widget> Load() { return Items; }
		}

		static ZedUnitOfWork NewUow(IZedSequencer sequencer)
		{
			return new ZedUnitOfWork("unused", new[] { new ZedManagedType(typeof(Widget), typeof(object)) }, sequencer);
		}

		[Fact]
		public void RegisterInsert_AssignsIdFromSequencerAndCachesObject()
		{
			ZedUnitOfWork uow = NewUow(new Counter());
			Widget w = new Widget();
			uow.RegisterInsert(w);
			Assert.Equal(100, w.Id);
			Assert.Same(w, uow.RetrieveObject<Widget>(100));
			Assert.Throws<ZedDataException>(() => uow.RegisterInsert(w));
		}

		[Fact]
		public void RegisterInsert_WithUnsetPlaceHolderField_Registers()
		{
			ZedUnitOfWork uow = new ZedUnitOfWork("unused", new[] { new ZedManagedType(typeof(Tagged), typeof(object)) }, new Counter());
			Tagged t = new Tagged();
			uow.RegisterInsert(t);
			Assert.Same(t, uow.RetrieveObject<Tagged>(100));
		}

		[Fact]
		public void RegisterInsert_WithoutIdOrSequencer_Throws()
		{
			Assert.Throws<ZedDataException>(() => NewUow(null).RegisterInsert(new Widget()));
		}

		[Fact]
		public void RegisterDelete_OverridesInsert_ThenUpdateIsRefused()
		{
			ZedUnitOfWork uow = NewUow(new Counter());
			Widget w = new Widget();
			uow.RegisterInsert(w);
			uow.RegisterDelete(w);
			Assert.Throws<ZedDataException>(() => uow.RegisterUpdate(w));
			Assert.Throws<ZedDataException>(() => uow.RegisterInsert(w));
		}

		[Fact]
		public void Commit_WhenTheDatabaseCannotBeOpened_Throws()
		{
			ZedUnitOfWork uow = new ZedUnitOfWork("Data Source=127.0.0.1,1;Connect Timeout=1", new[] { new ZedManagedType(typeof(Widget), typeof(object)) }, new Counter());
			uow.RegisterInsert(new Widget());
			Assert.Throws<ZedDataException>(() => uow.Commit());
		}

		[Fact]
		public void IntegrationCacheRules_StoreInTheCache_OffDoesNot()
		{
			ZedUnitOfWork uow = NewUow(null);
			uow.StoreObject(new Widget { Id = 7 }, CacheRuleEnum.None);
			uow.StoreObject(new Widget { Id = 8 }, CacheRuleEnum.Off);
			Assert.NotNull(uow.RetrieveObject<Widget>(7));
			Assert.Null(uow.RetrieveObject<Widget>(8));
		}

		[Fact]
		public void ListPlaceHolder_TracksInsertsAndDeletesAgainstLoadedList()
		{
			Widget a = new Widget { Id = 1 }, b = new Widget { Id = 2 }, c = new Widget { Id = 3 };
			ListLoader loader = new ListLoader();
			loader.Items.Add(a);
			loader.Items.Add(b);
			ZedListPlaceHolder<Widget> holder = new ZedListPlaceHolder<Widget>(loader, null, RelationshipType.OneToMany);
			Assert.Null(holder.GetInserts());
			IList<Widget> list = holder.GetValue();
			list.Remove(a);
			list.Add(c);
			Assert.Equal(new[] { c }, holder.GetInserts());
			Assert.Equal(new[] { a }, holder.GetDeletes());
		}

		[Fact]
		public void ListPlaceHolder_ResetOriginalsBeforeFirstRead_StillLoadsLazily()
		{
			ListLoader loader = new ListLoader();
			loader.Items.Add(new Widget { Id = 1 });
			ZedListPlaceHolder<Widget> holder = new ZedListPlaceHolder<Widget>(loader, null, RelationshipType.ManyToMany);
			holder.ResetOriginals();
			Assert.Single(holder.GetValue());
		}
	}
}

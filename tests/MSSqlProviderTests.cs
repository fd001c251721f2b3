/*
 * Tests the SQL Server connection provider without a reachable server. One test renders a
 * SelectStatement as SQL text plus a parameter list. The others check that the factory and
 * XpoDefault.GetConnectionProvider build providers from settings or connection strings without
 * opening a connection. They also check that probes against a closed local port fail or come back
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Net;
using System.Net.Sockets;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.DB.Helpers;
using Xunit;

namespace Tests {
	public class MSSqlProviderTests {
		/// <summary>
		/// A port of this machine that nothing listens on.
		/// </summary>
		static int ClosedPort() {
			// Binding to port zero lets the system pick a free port; stopping the listener at once
			// leaves nothing listening there, so connecting to it is refused quickly.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		static QueryOperand Column(string name) {
			return new QueryOperand(name, "N0");
		}

		[Fact]
		public void ASelectIsWrittenAsSqlWithEveryValueAParameter() {
			SelectStatement select = new SelectStatement { TableName = "Item", Alias = "N0", TopSelectedRecords = 10 };
			select.Operands.Add(Column("Name"));
			// An aggregate with no property is written as count(*), as the expected SQL shows.
			select.Operands.Add(new AggregateOperand((string)null, null, Aggregate.Count, null));
			// Every constant, including each IN item, becomes a numbered parameter in order of
			// appearance: 3, 'a%', 1 and 2 from where, then 1 from having, so @p0 to @p4.
			select.Condition = CriteriaOperator.And(new BinaryOperator(Column("Count"), new OperandValue(3), BinaryOperatorType.GreaterOrEqual),
				new BinaryOperator(Column("Name"), new OperandValue("a%"), BinaryOperatorType.Like),
				new InOperator(Column("OID"), new object[] { 1, 2 }), Column("Parent").IsNull());
			select.GroupProperties.Add(Column("Name"));
			select.GroupCondition = new BinaryOperator(new AggregateOperand((string)null, null, Aggregate.Count, null), new OperandValue(1), BinaryOperatorType.Greater);
			select.SortProperties.Add(new SortingColumn(Column("Name"), SortingDirection.Descending));
			// The new SqlConnection is never opened; this only produces SQL text.
			Query query = new SelectSqlGenerator(new MSSqlConnectionProvider(new SqlConnection(), AutoCreateOption.None)).GenerateSql(select);
			Assert.Equal("select top 10 N0.[Name],count(*) from [Item] N0 where ((N0.[Count] >= @p0) and (N0.[Name] like @p1) and (N0.[OID] in (@p2,@p3)) and (N0.[Parent] is null))"
				+ " group by N0.[Name] having (count(*) > @p4) order by N0.[Name] desc", query.Sql);
			Assert.Equal(new object[] { 3, "a%", 1, 2, 1 }, query.Parameters);
		}

		[Fact]
		public void TheFactoryMakesProvidersOnlyFromCompleteSettingsAndListsNoDatabasesWithoutAServer() {
			MSSqlProviderFactory factory = new MSSqlProviderFactory();
			IDisposable[] disposables;
			// Without a user id and password the factory returns null and hands back no
			// disposables.
			Assert.Null(factory.CreateProvider(new Dictionary<string, string> { { "server", "db" }, { "database", "shop" } }, AutoCreateOption.None, out disposables));
			Assert.Empty(disposables);
			Dictionary<string, string> settings = new Dictionary<string, string> { { "server", "db" }, { "database", "shop" }, { "userid", "clerk" }, { "password", "secret" } };
			MSSqlConnectionProvider provider = (MSSqlConnectionProvider)factory.CreateProvider(settings, AutoCreateOption.None, out disposables);
			// The connection is the only object returned for the caller to dispose.
			Assert.Same(provider.Connection, Assert.Single(disposables));
			foreach(string part in new[] { "data source=db", "user id=clerk", "password=secret", "initial catalog=shop" })
				Assert.Contains(part, provider.Connection.ConnectionString);
			// The XpoProvider key, which selects a provider in connection strings, is left out of
			// the string given to SqlConnection.
			Assert.DoesNotContain("XpoProvider", provider.Connection.ConnectionString);
			Assert.Equal(ConnectionState.Closed, provider.Connection.State);

			Assert.Empty(factory.GetDatabases("", "clerk", "secret"));
			// Connect Timeout=2 keeps the attempt on the closed port short.
			Assert.Empty(factory.GetDatabases("localhost," + ClosedPort() + ";Connect Timeout=2", "clerk", "secret"));
		}

		[Fact]
		public void ConnectionStringsChooseTheirProviderByKey() {
			// After Register, MSSqlServer2005WithCache is accepted as an XpoProvider value and
			// tries to connect at once, so the closed port raises a SqlException; plain
			// MSSqlServer returns an unopened provider instead.
			MSSql2005SqlDependencyCacheRoot.Register();
			IDisposable[] disposables;
			string server = "data source=localhost," + ClosedPort() + ";user id=clerk;password=secret;initial catalog=shop;Connect Timeout=2";
			Assert.ThrowsAny<SqlException>(() => XpoDefault.GetConnectionProvider("XpoProvider=MSSqlServer2005WithCache;" + server, AutoCreateOption.None, out disposables));
			MSSqlConnectionProvider provider = (MSSqlConnectionProvider)XpoDefault.GetConnectionProvider("XpoProvider=MSSqlServer;" + server, AutoCreateOption.SchemaOnly, out disposables);
			Assert.Equal(AutoCreateOption.SchemaOnly, provider.AutoCreateOption);
			Assert.Equal(ConnectionState.Closed, provider.Connection.State);
			// An XpoProvider value that names no known provider is refused with ArgumentException.
			Assert.Throws<ArgumentException>(() => XpoDefault.GetConnectionProvider("XpoProvider=Nowhere;" + server, AutoCreateOption.None, out disposables));
		}
	}
}

/*
 * Tests of the two cloud mappers and of the query editor. Map turns a mapper's asynchronous call
 * into a blocking one: it subscribes to MapAsyncCompleted, starts MapAsync and waits for the
 * handler to set an event. The page test gives the tag mapper one artifact with text, date and
 * description attributes. The server test builds a query with four result pages in a graph and
 * lets ResultPagesStrategy hand them to the server mapper. FailingStrategy checks that an
 * extraction that throws still completes, with a null result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Evderen.PExplorer.CloudPluginBase;
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Impl;
using Evderen.PExplorer.ServerCloudPlugin;
using Evderen.PExplorer.TagCloudPlugin;
using Xunit;

namespace Evderen.PExplorer.Tests
{
    public class CloudTests
    {
        /// <summary>What PageHolderServerExtractionStrategy does; that class needs ServerCloudSettings, which holds WPF colours.</summary>
        private class ResultPagesStrategy : ExtractionStrategy
        {
            public List<MappingItem> GetMappingItems(Artifact a)
            {
                // The artifact's children are the result pages, and all of them go into one
                // mapping item.
                return new List<MappingItem> { ArtifactProcessor.ExtractServer(a.Children, 20) };
            }
        }

        private class FailingStrategy : ExtractionStrategy
        {
            public List<MappingItem> GetMappingItems(Artifact a)
            {
                throw new InvalidOperationException("broken page");
            }
        }

        private static ProcessingResult Map(IDataMapper mapper, ProcessingItem item)
        {
            ProcessingResult result = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                // The handler is attached before MapAsync starts, so a completion raised on
                // another thread before Wait begins still sets the event; it is never detached,
                // which does no harm because each call of Map gets a new mapper.
                mapper.MapAsyncCompleted += r => { result = r; done.Set(); };
                mapper.MapAsync(item);
                // Wait returns false after 10 seconds without Set, which fails the test instead of
                // letting it hang.
                Assert.True(done.Wait(10000));
            }
            return result;
        }

        [Fact]
        public void PageWordsBecomeATagCloudResult()
        {
            AttributeTypesRegistry reg = AttributeTypesRegistry.Instance;
            Artifact page = new Artifact("EVDEREN::P-Navigator::Page", "Garden tools", "http://garden.example/");
            DateTime updated = new DateTime(2020, 5, 1);
            page[reg.GetOrCreate("PlainText", "string")] = new AttributeValue(reg.GetOrCreate("PlainText", "string"),
                "Garden tools for every garden. Spades, rakes and hoses: the garden shop sells spades.");
            page[reg.GetOrCreate("DateUpdated", "DateTime")] = new AttributeValue(reg.GetOrCreate("DateUpdated", "DateTime"), updated);
            page[reg.GetOrCreate("Description", "string")] = new AttributeValue(reg.GetOrCreate("Description", "string"), "Shop for garden hoses");

            ProcessingResult res = Map(new DataMapper(), new ProcessingItem(new HTMLPageTagExtractionStrategy(), page, new[] { "garden" }, 500));

            Assert.Same(page, res.art);
            // the searched word "garden" (5 times) does not widen the range and is held at its maximum
            Assert.Equal(new[] { "garden:2", "hoses:2", "shop:2", "spades:2", "tools:2", "rakes:1", "sells:1" },
                res.words.Select(w => w.Word + ":" + w.Count).ToArray());
            Assert.Equal(2, res.MaxFreq);
            Assert.Equal(1, res.MinFreq);
            // Ticks count 100 ns, so dividing by 10^9 compares the two dates in steps of 100
            // seconds, with both sides truncated the same way.
            Assert.Equal(updated.Ticks / 1000000000, res.MaxDate / 1000000000);
        }

        [Fact]
        public void ServersOfSearchResultsBecomeAServerCloudResult()
        {
            AttributeTypesRegistry.Instance.GetOrCreate("DateUpdated", "DateTime");
            ProjectGraph graph = new ProjectGraph("cloud-test.pex");
            Artifact query = new Artifact("EVDEREN::P-Navigator::Query", "garden tools", "yahoo-search://garden tools");
            graph.AddNode(query, null);
            foreach (string uri in new[] { "http://www.garden.example/a", "http://shop.example/b", "http://garden.example/c", "http://shop.example/d" })
            {
                graph.AddNode(new Artifact("EVDEREN::P-Navigator::Page", uri, uri), query);
            }
            // The query's connections are refreshed so that its four pages are in place when
            // ResultPagesStrategy reads its children.
            graph.Refresh(query, ElementUpdateKind.Connectivity, 0, true);

            ProcessingResult res = Map(new ServerDataMapper(), new ProcessingItem(new ResultPagesStrategy(), query, null, 500));

            // rank weights 10, 9, 8, 7 count 101, 91, 81, 71; www. and bare host are one server
            Assert.Equal(new[] { "www.garden.example:182", "shop.example:162" }, res.words.Select(w => w.Word + ":" + w.Count).ToArray());
            Assert.Equal(182, res.MaxFreq);
            Assert.Equal(162, res.MinFreq);
            graph.Dispose();
        }

        [Fact]
        public void QueryEditsGiveTheExpectedQueries()
        {
            Assert.Equal("\"new york\" -foobar foo", QueryHelper.AddWord("\"new york\" -foobar", "foo"));
            // Adding a word the query excludes drops the exclusion and does not add the word
            // again.
            Assert.Equal("cats", QueryHelper.AddWord("cats -dogs", "dogs"));
            Assert.Equal("cats -foobar -foo", QueryHelper.ExcludeWord("cats -foobar", "foo"));
            // A word with a space in it is quoted when it is excluded.
            Assert.Equal("cats -\"new york\"", QueryHelper.ExcludeWord("cats", "new york"));
            Assert.Equal("cats dogs site:b.com", QueryHelper.NewServerSearch("cats dogs", "b.com"));
            // A second server is joined to the existing site: term with OR.
            Assert.Equal("cats site:a.com OR site:b.com", QueryHelper.AddServer("cats site:a.com", "b.com"));
            // already a site: the query stays, with no dialog in the query logic
            Assert.Equal("cats site:b.com", QueryHelper.AddServer("cats site:b.com", "b.com"));
            // Removing one of two OR-joined servers leaves the other site: term as it was.
            Assert.Equal("cats site:a.com", QueryHelper.ExcludeServer("cats site:a.com OR site:b.com", "b.com"));
        }

        [Fact]
        public void AFailingExtractionEndsAsNoResult()
        {
            Artifact page = new Artifact("EVDEREN::P-Navigator::Page", "p", "http://p.example/");
            // Both mappers must still raise MapAsyncCompleted when the strategy throws, or Map's
            // wait would fail; the result they report is null.
            Assert.Null(Map(new DataMapper(), new ProcessingItem(new FailingStrategy(), page, null, 500)));
            Assert.Null(Map(new ServerDataMapper(), new ProcessingItem(new FailingStrategy(), page, null, 500)));
        }
    }
}

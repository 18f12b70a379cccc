using System;
using System.IO;
using Prinotix.Models;
using Prinotix.Services;
using Xunit;

// The tests share the program's static state (Helper, PRINOTIX_DB), so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Prinotix.Tests
{
    static class Store
    {
        /// <summary>
        /// A Query on a new database file, as the view models make one.
        /// </summary>
        public static Query Fresh()
        {
            Environment.SetEnvironmentVariable("PRINOTIX_DB", Path.Combine(Path.GetTempPath(), "prinotix-" + Guid.NewGuid() + ".db"));
            return new Query();
        }

        public static Sale Sale(string product, int quantity, double amount, string customer = "0", string group = "g1", int serverId = 0)
        {
            return new Sale { productsId = product, quantity = quantity, amount = amount, unitPrice = amount / quantity, customersId = customer, groupIdentifier = group, soldDate = DateTime.Now.ToString("yyyy-MM-dd"), invoiceNumber = group, serverId = serverId };
        }
    }
}

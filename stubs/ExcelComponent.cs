// Plain stand-in for the suite's Excel component, which lives in Office and is not rebuilt here.
using Talrotro.OfficeTools.Infrastructure.Office.Contracts;
using Talrotro.OfficeTools.Infrastructure.Services.Contracts;

namespace Talrotro.OfficeTools.Infrastructure.Office.Contracts
{
    /// <summary>
    /// The suite's component in Excel.
    /// </summary>
    public interface IExcelComponent
    {
    }
}

namespace Talrotro.OfficeTools.Infrastructure.Office.Types
{
    /// <summary>
    /// Stands for the suite's component in the Office application the moniker names.
    /// </summary>
    public class ExcelComponent : IExcelComponent
    {
        /// <summary>
        /// The component would listen to service for events; the stand-in does nothing.
        /// </summary>
        public ExcelComponent(IEventService service, string moniker)
        {
        }
    }
}

// Stand-in for the graphics engine, a renderer that can't be had here. It runs the queued
// commands on its own threads and reads binary PGM (P5) files only: one grey page at 72 dpi.
namespace De.Lantavo.Stubs
{
    using De.Lantavo.Common;
    using De.Lantavo.Common.Model;
    using De.Lantavo.GraphicsEngine;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading;
    public class LantavoGraphicsCoreCommandManager : ILantavoGraphicsCoreCommandManager
    {
        private const double _pgmDpi = 72;
        private readonly object _lock = new object();
        /// <summary>
        /// PreferredHighPriority first, first in first out within a priority.
        /// </summary>
        private readonly List<LantavoGffCommand> _queue = new List<LantavoGffCommand>();
        private bool _running;
        /// <summary>
        /// Counts the starts, so that the workers of a stopped run end even when it is started again.
        /// </summary>
        private int _run;
        public event EventHandler<LantavoExecutingCommandEventArgs> ExecutingCommandFinished;
        public event EventHandler<LantavoExecutingCommandEventArgs> ExecutingCommandError;
        public event EventHandler<LantavoExecutingCommandEventArgs> ExecutingCommandCanceled;
        public void Initialize(int numberOfGffThreads, bool killIdleGraphicsEngines, string graphicsEngineDataPath, string graphicsEngineDebugPath, bool verboseMode)
        {
            if (!File.Exists(Path.Combine(LantavoGraphicsEngineFactoryFactory.GraphicsEngineFolder, "GraphicsEngineFiles.xml")))
            {
                throw new InvalidOperationException("No graphics engine is installed in " + LantavoGraphicsEngineFactoryFactory.GraphicsEngineFolder);
            }
            lock (_lock)
            {
                if (_running)
                {
                    throw new InvalidOperationException("The graphics engine runs already.");
                }
                _running = true;
                var run = ++_run;
                for (var i = 0; i < numberOfGffThreads; i++)
                {
                    new Thread(() => Work(run)) { IsBackground = true, Name = "Graphics engine " + i }.Start();
                }
            }
        }
        public void AddCommandFromParameter(LantavoGffCommandParameter commandParameter)
        {
            lock (_lock)
            {
                var index = _queue.FindLastIndex(c => c.CommandParameter.Priority >= commandParameter.Priority) + 1;
                _queue.Insert(index, new LantavoGffCommand(commandParameter));
                Monitor.PulseAll(_lock);
            }
        }
        public int ClearAllCommands(Func<LantavoGffCommand, bool> predicate)
        {
            List<LantavoGffCommand> removed;
            lock (_lock)
            {
                removed = _queue.Where(predicate).ToList();
                _queue.RemoveAll(removed.Contains);
            }
            removed.ForEach(c => ExecutingCommandCanceled.Raise(this, new LantavoExecutingCommandEventArgs(c)));
            return removed.Count;
        }
        public void Stop()
        {
            lock (_lock)
            {
                _running = false;
                _run++;
                Monitor.PulseAll(_lock);
            }
            ClearAllCommands(c => true);
        }
        private void Work(int run)
        {
            while (true)
            {
                LantavoGffCommand command;
                lock (_lock)
                {
                    while (run == _run && _queue.Count == 0)
                    {
                        Monitor.Wait(_lock);
                    }
                    if (run != _run)
                    {
                        return;
                    }
                    command = _queue[0];
                    _queue.RemoveAt(0);
                }
                try
                {
                    Execute(command.CommandParameter);
                }
                catch (Exception ex)
                {
                    LantavoTracer.TraceException(ex);
                    ExecutingCommandError.Raise(this, new LantavoExecutingCommandEventArgs(command));
                    continue;
                }
                ExecutingCommandFinished.Raise(this, new LantavoExecutingCommandEventArgs(command));
            }
        }
        private void Execute(LantavoGffCommandParameter commandParameter)
        {
            int width, height;
            switch (commandParameter)
            {
                case LantavoGffCommandParameterSizeDetect detect:
                    ReadPage(detect.InputFile, 0, out width, out height);
                    var fileDetail = new LantavoFileDetail { OriginalFileName = detect.InputFile, FileType = LantavoFileType.Raster, ImageDataFormat = LantavoImageDataFormat.Gray8 };
                    detect.FileInitHandler(this, new LantavoFileDetailDetectEventArgs(fileDetail, detect.Tag));
                    var page = new LantavoRasterPageDetail
                    {
                        Size = new LantavoMillimeterSize(width * LantavoMillimeterExtensions.MillimetersPerInch / _pgmDpi, height * LantavoMillimeterExtensions.MillimetersPerInch / _pgmDpi),
                        Resolution = new LantavoResolution(_pgmDpi),
                        ColorMode = LantavoColorMode.Grayscale,
                        BitsPerSample = 8
                    };
                    fileDetail.PageDetails.Add(page);
                    detect.PageFinishedHandler(this, new LantavoPageDetailDetectEventArgs(page, 0, detect.Tag));
                    detect.FileFinishedHandler(this, new LantavoFileDetailDetectEventArgs(fileDetail, detect.Tag));
                    break;
                case LantavoGffCommandParameterPreview preview:
                    var pixels = ReadPage(preview.InputFile, preview.PageIndex, out width, out height);
                    var scaled = new byte[preview.Width * preview.Height];
                    for (long y = 0; y < preview.Height; y++)
                    {
                        for (long x = 0; x < preview.Width; x++)
                        {
                            scaled[y * preview.Width + x] = pixels[y * height / preview.Height * width + x * width / preview.Width];
                        }
                    }
                    using (var output = File.Create(preview.OutputFile))
                    {
                        var header = Encoding.ASCII.GetBytes(string.Format("P5\n{0} {1}\n255\n", preview.Width, preview.Height));
                        output.Write(header, 0, header.Length);
                        output.Write(scaled, 0, scaled.Length);
                    }
                    break;
                case LantavoGffCommandParameterPreviewTiles tiles:
                    if (!File.Exists(tiles.InputFile))
                    {
                        throw new FileNotFoundException("No such file.", tiles.InputFile);
                    }
                    break;
                case LantavoGffCommandParameterHistogram histogramParameter:
                    var histogram = new long[256];
                    foreach (var pixel in ReadPage(histogramParameter.InputFile, histogramParameter.PageIndex, out width, out height))
                    {
                        histogram[pixel]++;
                    }
                    histogramParameter.HistogramCallback(histogram);
                    break;
                default:
                    throw new NotSupportedException(commandParameter.GetType().Name);
            }
        }
        /// <summary>
        /// Reads the grey values of a binary PGM file with at most 255 levels.
        /// </summary>
        private static byte[] ReadPage(string path, int pageIndex, out int width, out int height)
        {
            if (pageIndex != 0)
            {
                throw new ArgumentOutOfRangeException("pageIndex", pageIndex, "A PGM file has one page.");
            }
            var data = File.ReadAllBytes(path);
            var position = 0;
            if (ReadToken(data, ref position) != "P5")
            {
                throw new InvalidDataException("Not a binary PGM file: " + path);
            }
            width = int.Parse(ReadToken(data, ref position));
            height = int.Parse(ReadToken(data, ref position));
            if (int.Parse(ReadToken(data, ref position)) > 255 || data.Length - ++position < width * height)
            {
                throw new InvalidDataException("Unsupported or truncated PGM file: " + path);
            }
            return data.Skip(position).Take(width * height).ToArray();
        }
        private static string ReadToken(byte[] data, ref int position)
        {
            while (position < data.Length && (char.IsWhiteSpace((char)data[position]) || data[position] == '#'))
            {
                if (data[position] == '#')
                {
                    while (position < data.Length && data[position] != '\n')
                    {
                        position++;
                    }
                }
                else
                {
                    position++;
                }
            }
            var start = position;
            while (position < data.Length && !char.IsWhiteSpace((char)data[position]))
            {
                position++;
            }
            return Encoding.ASCII.GetString(data, start, position - start);
        }
    }
}

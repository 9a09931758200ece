/*
 * Draws a horizontal Gantt chart on a WinForms user control: one row per distinct Name, with bars
 * spanning ST to ET, and supports wheel zoom, a draggable horizontal scroll thumb, hover tooltips
 * and click selection. SetData copies UtilViewModel rows into EQPPartPT items, gives each a random
 * color and requests a repaint. OnPaint recomputes a pixel-per-minute scale from the control
 * width, time span and _zoomFactor, then draws the grid, labels, bars and scroll bar, and records
 * each drawn bar's rectangle. The mouse handlers share _zoomFactor, _scrollOffsetX and that
 * rectangle list with OnPaint, so hit-testing and selection always refer to the bars of the most
 * recent paint, in drawing order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Jalvatia.Simulation.UI.AnalysisUI;

/// <summary>
/// One bar: Name picks the row, LogType is the label inside the bar, ST..ET is the interval, and
/// BarColor stays Color.Empty until SetData assigns one.
/// </summary>
public class EQPPartPT
{
    public string Name { get; set; }
    public string LogType { get; set; }
    public DateTime ST { get; set; }
    public DateTime ET { get; set; }
    public Color BarColor { get; set; }
}

public class GanttChartControl : UserControl
{
    private List<EQPPartPT> _data;
    private DateTime _startTime;
    private DateTime _endTime;
    /// <summary>
    /// Measured in pixels of the zoomed timeline; the wheel and drag handlers keep it between 0 and
    /// the maximum scroll.
    /// </summary>
    private double _scrollOffsetX = 0.0; // 가로 스크롤 오프셋 (픽셀 단위)
    private const int HeaderHeight = 40; // 상단 헤더 높이
    private const int ScrollBarHeight = 15; // 하단 스크롤 바 높이
    private const int EquipmentNameWidth = 100; // 설비 이름 표시 영역 너비
    private Point? _mouseHoverPoint;
    private bool _isDragging = false; // 스크롤 바 드래그 상태
    private float _dragStartX; // 드래그 시작 X 좌표
    private double _initialScrollOffsetX; // 드래그 시작 시 스크롤 오프셋
    private double _zoomFactor = 1.0; // 줌 비율 (1.0 = 원본 크기)
    /// <summary>
    /// Index into the rectangles recorded by the last paint, not into _data; -1 means nothing is
    /// selected.
    /// </summary>
    private int _selectedBarIndex = -1; // 선택된 막대의 인덱스

    // PT 막대 위치 및 크기를 저장하는 리스트
    private readonly List<(RectangleF Rect, EQPPartPT Item)> _barRectangles = new List<(RectangleF, EQPPartPT)>();
    private readonly Random _random = new Random();

    public GanttChartControl()
    {
        DoubleBuffered = true; // 깜빡임 방지
        SetStyle(ControlStyles.Selectable, true); // 포커스 허용

        // 마우스 이벤트 등록
        MouseWheel += GanttChartControl_MouseWheel;
        MouseMove += GanttChartControl_MouseMove;
        MouseClick += GanttChartControl_MouseClick;
        MouseDown += GanttChartControl_MouseDown;
        MouseUp += GanttChartControl_MouseUp;
    }

    /// <summary>
    /// data must not be null, because it is enumerated directly. Each call builds new items, so
    /// bars get new colors on every call.
    /// </summary>
    public void SetData(List<UtilViewModel> data, DateTime startTime, DateTime endTime)
    {
        _data = new List<EQPPartPT>();

        foreach (var item in data)
        {
            _data.Add(new EQPPartPT
            {
                Name = item.Name,
                ET = item.ET,
                ST = item.ST,
                LogType = item.LogType
            });
        }

        _startTime = startTime;
        _endTime = endTime;

        // Bar indices follow drawing order, which new data changes, so an old index could point at
        // an unrelated bar.
        _selectedBarIndex = -1; // 데이터 변경 시 선택 초기화

        // BarColor 초기화
        if (_data != null)
        {
            foreach (var item in _data)
            {
                // A freshly created item always has Color.Empty here, so every item receives a
                // random color.
                if (item.BarColor == Color.Empty)
                {
                    item.BarColor = GetRandomColor();
                }
            }
        }

        Invalidate(); // 리드로잉
    }

    // 랜덤 색상 생성
    private Color GetRandomColor()
    {
        // Next's upper bound is exclusive, so each channel falls between 50 and 199 and a bar is
        // never pure black or pure white.
        int r = _random.Next(50, 200);
        int g = _random.Next(50, 200);
        int b = _random.Next(50, 200);
        return Color.FromArgb(r, g, b);
    }

    // 텍스트 색상을 결정 (밝거나 어두운 배경에 따라)
    private bool IsColorDark(Color color)
    {
        // Weighted luminance using BT.601 weights. For example, (50,50,50) gives 50, which is
        // dark, so the label is white; (199,199,199) gives 199, so the label is black.
        return (color.R * 0.299 + color.G * 0.587 + color.B * 0.114) < 128;
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);

        if (_data == null || !_data.Any())
            return;

        Graphics g = e.Graphics;
        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
        g.Clear(Color.White);

        // 설비 목록 (Y축)
        var equipments = _data.Select(x => x.Name).Distinct().ToList();
        int equipmentCount = equipments.Count;
        // This is the whole plot height between the header and the scroll bar; each row gets an
        // equal integer share of it below.
        int rowHeight = Height - HeaderHeight - ScrollBarHeight;
        // Caps bars at 30px. For example, with Height 255 the plot is 200px: 4 rows give 50px each
        // and a 30px bar, while 10 rows give 20px bars.
        int barHeight = Math.Min(30, rowHeight / Math.Max(1, equipmentCount)); // 막대 높이

        // 시간 축 (X축)
        double totalMinutes = (_endTime - _startTime).TotalMinutes;
        // Pixels per minute. At zoom 1 the whole span fits the plot width, e.g. (1060-100)/1440
        // min ≈ 0.667 px/min; zoom 2 doubles it.
        double timeScale = (Width - EquipmentNameWidth) / totalMinutes * _zoomFactor; // 줌 비율 적용

        // 보이는 시작 시간 계산
        double visibleStartMinutes = (_scrollOffsetX / timeScale);

        // 격자 표시 (1시간 단위)
        double gridInterval = 60.0; // 60분 (1시간)
        using (Pen gridPen = new Pen(Color.FromArgb(200, 200, 200)))
        {
            DateTime visibleStart = _startTime.AddMinutes(visibleStartMinutes);
            // With a 60-minute interval this is always 0, so the grid starts at the top of the
            // hour that contains the visible start, e.g. 09:47 gives 09:00.
            int floorMinutes = (visibleStart.Minute / (int)gridInterval) * (int)gridInterval;
            DateTime firstGridTime = new DateTime(
                visibleStart.Year, visibleStart.Month, visibleStart.Day,
                visibleStart.Hour, floorMinutes, 0);

            // The loop runs to _endTime, even past the right edge; the x test below discards lines
            // outside the plot.
            for (DateTime gridTime = firstGridTime; gridTime <= _endTime; gridTime = gridTime.AddMinutes(gridInterval))
            {
                // Maps a time to screen x: minutes from start times scale, minus scroll, plus the
                // name column. For example, 90 min × 0.667 = 60, so x = 160 with no scroll.
                double gridX = (gridTime - _startTime).TotalMinutes * timeScale - _scrollOffsetX + EquipmentNameWidth;
                if (gridX >= EquipmentNameWidth && gridX <= Width)
                {
                    g.DrawLine(gridPen, (float)gridX, HeaderHeight, (float)gridX, Height - ScrollBarHeight);
                }
            }
        }

        // 시간 축: 날짜가 바뀔 때 MM-dd, 그 외 매 1시간마다 HH:mm
        using (Pen timePen = new Pen(Color.Black))
        using (Pen datePen = new Pen(Color.FromArgb(EquipmentNameWidth, EquipmentNameWidth, EquipmentNameWidth), 2))
        using (Font font = new Font("Arial", 8))
        using (Font boldFont = new Font("Arial", 8, FontStyle.Bold))
        using (Brush brush = new SolidBrush(Color.Black))
        {
            // Same first grid time as the grid block above, so labels line up with the grid lines.
            DateTime visibleStart = _startTime.AddMinutes(visibleStartMinutes);
            int floorMinutes = (visibleStart.Minute / (int)gridInterval) * (int)gridInterval;
            DateTime firstGridTime = new DateTime(
                visibleStart.Year, visibleStart.Month, visibleStart.Day,
                visibleStart.Hour, floorMinutes, 0);

            // 날짜 변경 추적
            DateTime? lastDate = null;

            // lastDate is updated on every iteration, visible or not. A line gets a date label
            // when it is the very first iteration or when its date differs from the previous grid
            // time, which is at midnight for hourly steps; other lines get an HH:mm label.
            for (DateTime gridTime = firstGridTime; gridTime <= _endTime; gridTime = gridTime.AddMinutes(gridInterval))
            {
                double gridX = (gridTime - _startTime).TotalMinutes * timeScale - _scrollOffsetX + EquipmentNameWidth;
                if (gridX >= EquipmentNameWidth && gridX <= Width)
                {
                    // 날짜 변경 시 또는 첫 번째 날짜인 경우
                    if (!lastDate.HasValue || gridTime.Date != lastDate.Value.Date)
                    {
                        // 시간 축 위에 날짜 표시
                        g.DrawLine(datePen, (float)gridX, 30, (float)gridX, Height - ScrollBarHeight); // 날짜 구분선 (약간 두껍게)
                        // Date lines get a thicker line from y=30 and the MM-dd label in place of
                        // the time label.
                        string dateText = gridTime.ToString("MM-dd");
                        g.DrawString(dateText, boldFont, brush, (float)gridX - 20, 5); // 5는 상단 여백
                    }
                    else
                    {
                        // 나머지 시간 축의 1시간마다 선
                        g.DrawLine(timePen, (float)gridX, 35, (float)gridX, 40); // tick
                                                                                 // 시간 표시
                        string timeText = gridTime.ToString("HH:mm");
                        g.DrawString(timeText, font, brush, (float)gridX - 15, 15); // 15는 상단 여백
                    }
                }

                // 이전 날짜 업데이트
                lastDate = gridTime.Date;
            }
        }

        // PT 막대 그리기
        _barRectangles.Clear();

        using (Font barFont = new Font("Arial", 7))
        using (Font equipmentFont = new Font("Arial", 8))
        using (Brush textBrush = new SolidBrush(Color.Black))
        using (Pen barBorderPen = new Pen(Color.Black, 1))
        using (Pen selectedPen = new Pen(Color.Blue, 2))
        {
            // Rows stack downward from below the header, one per distinct Name, in order of first
            // appearance in _data.
            int y = HeaderHeight;
            int barIndex = 0; // 그려진 막대 인덱스
            foreach (var equipment in equipments)
            {
                // 설비 이름 (Y축 레이블)
                g.DrawString(equipment, equipmentFont, textBrush, 5, y + barHeight / 2 - 5);

                // 해당 설비의 PT 데이터
                var parts = _data.Where(x => x.Name == equipment && x.ST >= _startTime && x.ET <= _endTime).ToList();
                // Only items lying entirely within _startTime.._endTime reach this loop; others
                // are never drawn and cannot be hovered or clicked.
                foreach (var pt in parts)
                {
                    // 가로 스크롤 오프셋 적용
                    double startX = (pt.ST - _startTime).TotalMinutes * timeScale - _scrollOffsetX + EquipmentNameWidth;
                    double endX = (pt.ET - _startTime).TotalMinutes * timeScale - _scrollOffsetX + EquipmentNameWidth;

                    // 보이는 영역 내로 제한
                    startX = Math.Max(EquipmentNameWidth, startX);
                    // Both ends are clamped to the plot's left edge, so a bar scrolled fully off
                    // the left becomes a zero-width rectangle there and is still drawn and
                    // recorded; the check below skips only bars starting past the right edge.
                    endX = Math.Max(EquipmentNameWidth, endX);
                    if (endX < EquipmentNameWidth || startX > Width)
                        continue;

                    // Centers the bar vertically in its row. For example, a 50px row with a 30px
                    // bar gives offset 10; the +2/-4 then leave a 2px margin, so the rectangle is
                    // at y+12 with height 26.
                    int yOffset = (rowHeight / equipmentCount - barHeight) / 2; // 중앙 정렬
                    RectangleF barRect = new RectangleF((float)startX, y + yOffset + 2, (float)(endX - startX), barHeight - 4);

                    // 막대 채우기 (저장된 BarColor 사용)
                    using (Brush barBrush = new SolidBrush(pt.BarColor))
                    {
                        g.FillRectangle(barBrush, barRect);
                    }

                    // 막대 테두리
                    g.DrawRectangle(barBorderPen, Rectangle.Round(barRect));

                    // 선택된 막대의 테두리
                    if (barIndex == _selectedBarIndex)
                    {
                        // The 2px blue outline is drawn over the black border of the bar whose
                        // draw counter matches the last clicked index.
                        g.DrawRectangle(selectedPen, Rectangle.Round(barRect));
                    }

                    // 막대 내 텍스트 렌더링 (LogType)
                    string barText = pt.LogType;
                    SizeF textSize = g.MeasureString(barText, barFont);
                    // The label is drawn only if it fits with 4px to spare; otherwise the bar
                    // stays unlabeled and the tooltip is the only way to read it.
                    if (barRect.Width > textSize.Width + 4) // 여유 공간 내 텍스트 표시
                    {
                        float textX = barRect.X + (barRect.Width - textSize.Width) / 2;
                        float textY = barRect.Y + (barRect.Height - textSize.Height) / 2;
                        using (Brush textBrushBar = new SolidBrush(IsColorDark(pt.BarColor) ? Color.White : Color.Black))
                        {
                            g.DrawString(barText, barFont, textBrushBar, textX, textY);
                        }
                    }

                    // Added in the same order barIndex counts, so a list position equals the draw
                    // counter compared above.
                    _barRectangles.Add((barRect, pt));
                    barIndex++;
                }
                // Integer division means leftover pixels stay unused at the bottom of the plot.
                y += rowHeight / equipmentCount;
            }
        }

        // 하단 가로 스크롤 바 표시 (줌 비율에 따라 조정)
        double totalWidth = totalMinutes * timeScale;
        // totalWidth works out to plot width × _zoomFactor, so the scroll bar appears only when
        // zoom is above 1.
        if (totalWidth > Width - EquipmentNameWidth)
        {
            using (Brush scrollBarBrush = new SolidBrush(Color.FromArgb(200, 200, 200)))
            using (Brush scrollBarThumbBrush = new SolidBrush(Color.FromArgb(EquipmentNameWidth, EquipmentNameWidth, EquipmentNameWidth)))
            {
                g.FillRectangle(scrollBarBrush, EquipmentNameWidth, Height - ScrollBarHeight, Width - EquipmentNameWidth, ScrollBarHeight);
                // Thumb width is plot² / totalWidth, which equals plot / zoom. For example, a
                // 960px plot at zoom 2 gives a 480px thumb.
                double thumbWidth = (Width - EquipmentNameWidth) * (Width - EquipmentNameWidth) / totalWidth;
                double maxScroll = totalWidth - (Width - EquipmentNameWidth);
                // Maps offset 0..maxScroll onto the track. For example, offset 480 of maxScroll
                // 960 with a 480px thumb gives 480×480/960 + 100 = 340.
                double thumbX = (_scrollOffsetX * (Width - EquipmentNameWidth - thumbWidth) / maxScroll) + EquipmentNameWidth;
                g.FillRectangle(scrollBarThumbBrush, (float)thumbX, Height - ScrollBarHeight, (float)thumbWidth, 15);
            }
        }

        // 호버 시 툴팁 표시 (막대 사각형 기반)
        if (_mouseHoverPoint.HasValue)
        {
            using (Font tooltipFont = new Font("Arial", 8))
            using (Brush tooltipBrush = new SolidBrush(Color.Black))
            {
                foreach (var (rect, item) in _barRectangles)
                {
                    // Uses the rectangles recorded earlier in this paint; the first one containing
                    // the cursor wins, and the tooltip is drawn last so it sits above everything.
                    if (rect.Contains(_mouseHoverPoint.Value))
                    {
                        string info = $"Equipment: {item.Name}\nProduct: {item.LogType}\nStart: {item.ST:MM-dd HH:mm:ss}\nEnd: {item.ET:MM-dd HH:mm:ss}";
                        SizeF infoSize = g.MeasureString(info, tooltipFont);
                        // The box sits 10px right of the cursor and is sized from the measured
                        // text.
                        g.FillRectangle(Brushes.WhiteSmoke, _mouseHoverPoint.Value.X + 10, _mouseHoverPoint.Value.Y, infoSize.Width + 1, infoSize.Height);
                        g.DrawString(info, tooltipFont, tooltipBrush, _mouseHoverPoint.Value.X + 10, _mouseHoverPoint.Value.Y);
                        break;
                    }
                }
            }
        }
    }

    // 마우스 휠 이벤트: 줌 인/아웃
    private void GanttChartControl_MouseWheel(object sender, MouseEventArgs e)
    {
        // Holds the old zoom factor; oldTimeScaleCalc below is the old pixels-per-minute value,
        // needed to keep the scroll position proportional.
        double oldTimeScale = _zoomFactor;
        double oldTotalMinutes = (_endTime - _startTime).TotalMinutes;
        double oldTimeScaleCalc = (Width - EquipmentNameWidth) / oldTotalMinutes * oldTimeScale;
        // 줌 비율 조정 (10% 증가/감소)
        if (e.Delta > 0) // 위로 스크롤 (줌 인)
        {
            // Each notch changes zoom by 10%; any delta that is not positive zooms out.
            _zoomFactor *= 1.1;
        }
        else // 아래로 스크롤 (줌 아웃)
        {
            _zoomFactor /= 1.1;
        }

        // 줌 비율 제한 (최소 0.1x, 최대 10x)
        _zoomFactor = Math.Max(0.1, Math.Min(_zoomFactor, 10.0));

        // 최대 스크롤 오프셋 재계산
        double totalMinutes = (_endTime - _startTime).TotalMinutes;
        // Same scale formula as OnPaint, so the limits computed here match what gets drawn.
        double timeScale = (Width - EquipmentNameWidth) / totalMinutes * _zoomFactor;
        double totalWidth = totalMinutes * timeScale;
        double maxScroll = Math.Max(0, totalWidth - (Width - EquipmentNameWidth));

        // 스크롤 위치 비율 유지
        double centerRatio = _scrollOffsetX / (totalMinutes * oldTimeScaleCalc);
        // Keeps the time at the plot's left edge fixed. For example, offset 480 of a 1920px
        // timeline gives ratio 0.25; at zoom 2.2 the timeline is 2112px, so the offset becomes
        // 528, still 360 minutes in.
        _scrollOffsetX = centerRatio * (totalMinutes * timeScale);

        // 스크롤 오프셋 제한
        _scrollOffsetX = Math.Max(0, Math.Min(_scrollOffsetX, maxScroll));
        // Catches a 0/0 result, e.g. when Width equals EquipmentNameWidth and the old timeline
        // width is zero.
        if (double.IsNaN(_scrollOffsetX)) _scrollOffsetX = 0;

        Invalidate(); // 다시 그리기
    }

    // 마우스 이동 이벤트: 스크롤 바 드래그
    private void GanttChartControl_MouseMove(object sender, MouseEventArgs e)
    {
        // Stored on every move and followed by a repaint, so the tooltip tracks the cursor even
        // when no drag is active.
        _mouseHoverPoint = e.Location;

        // The offset changes only while the pointer stays horizontally inside the plot; outside
        // it, the offset holds its last value.
        if (_isDragging && e.X >= EquipmentNameWidth && e.X <= Width)
        {
            double totalMinutes = (_endTime - _startTime).TotalMinutes;
            double timeScale = (Width - EquipmentNameWidth) / totalMinutes * _zoomFactor;
            double totalWidth = totalMinutes * timeScale;
            double thumbWidth = (Width - EquipmentNameWidth) * (Width - EquipmentNameWidth) / totalWidth;
            // Floors the track at 1px; when the thumb fills the plot, maxScroll is 0 and dragging
            // has no effect.
            double scrollbarWidth = Math.Max(1, (Width - EquipmentNameWidth) - thumbWidth); // 0으로 나누는 것 방지
            // The pointer movement as a fraction of the thumb's travel. For example, with a 960px
            // plot at zoom 2 the track is 480px, so 120px of movement is 0.25 × maxScroll 960 =
            // 240, and the thumb follows the cursor.
            double dragDelta = (e.X - _dragStartX) / scrollbarWidth;
            double maxScroll = Math.Max(0, totalWidth - (Width - EquipmentNameWidth));
            double newScrollOffset = _initialScrollOffsetX + (dragDelta * maxScroll);
            _scrollOffsetX = Math.Max(0, Math.Min(newScrollOffset, maxScroll));
        }

        Invalidate();
    }

    // 마우스 버튼 누름 이벤트: 드래그 시작
    private void GanttChartControl_MouseDown(object sender, MouseEventArgs e)
    {
        // Reacts only to presses inside the bottom scroll bar strip to the right of the name
        // column.
        if (e.Y > Height - ScrollBarHeight && e.X > EquipmentNameWidth && e.X < Width)
        {
            double totalMinutes = (_endTime - _startTime).TotalMinutes;
            double timeScale = (Width - EquipmentNameWidth) / totalMinutes * _zoomFactor;
            double totalWidth = totalMinutes * timeScale;
            double thumbWidth = (Width - EquipmentNameWidth) * (Width - EquipmentNameWidth) / totalWidth;
            // Recomputes the thumb exactly as OnPaint draws it, so a drag starts only on the
            // visible thumb, and records the base x and offset that MouseMove measures from.
            double thumbX = (_scrollOffsetX * (Width - EquipmentNameWidth - thumbWidth) / (totalWidth - (Width - EquipmentNameWidth))) + EquipmentNameWidth;
            RectangleF thumbRect = new RectangleF((float)thumbX, Height - ScrollBarHeight, (float)thumbWidth, 15);
            if (thumbRect.Contains(e.Location))
            {
                _isDragging = true;
                _dragStartX = e.X;
                _initialScrollOffsetX = _scrollOffsetX;
            }
        }
    }

    // 마우스 버튼 놓음 이벤트: 드래그 종료
    private void GanttChartControl_MouseUp(object sender, MouseEventArgs e)
    {
        // Ends any drag wherever the button is released, including outside the scroll bar.
        _isDragging = false;
        Invalidate();
    }

    // 마우스 클릭 이벤트: 막대 선택
    private void GanttChartControl_MouseClick(object sender, MouseEventArgs e)
    {
        // A click anywhere clears the selection unless it lands in a recorded bar; the index
        // stored is that bar's drawing position from the last paint.
        _selectedBarIndex = -1;
        for (int i = 0; i < _barRectangles.Count; i++)
        {
            if (_barRectangles[i].Rect.Contains(e.Location))
            {
                _selectedBarIndex = i;
                break;
            }
        }
        Invalidate();
    }
}

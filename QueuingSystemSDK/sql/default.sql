-- Hall database: the base tables no code creates. DBUpdateManager.CheckUpdate() adds the rest
-- (ticket_book, autocode, v_ticket, SRV_MAPPING ... and the later columns of these tables).

CREATE TABLE [dbo].[system] (
	[KEY] [nvarchar](20) NOT NULL,
	[VALUE] [nvarchar](255) NULL,
	[MEMO] [nvarchar](255) NULL
);
ALTER TABLE [dbo].[system] ADD PRIMARY KEY ([KEY]);

CREATE TABLE [dbo].[business] (
	[UID] [int] IDENTITY(1,1) NOT NULL,
	[PREFIX] [nvarchar](5) NULL,
	[NAME] [nvarchar](50) NULL,
	[ENABLED] [int] NULL,
	[TYPE] [int] NULL
);
ALTER TABLE [dbo].[business] ADD PRIMARY KEY ([UID]);

CREATE TABLE [dbo].[window] (
	[UID] [int] NOT NULL,
	[NAME] [nvarchar](20) NULL,
	[LED_ADDRESS] [nvarchar](50) NULL,
	[LED_TEXT] [nvarchar](50) NULL,
	[ENABLED] [tinyint] NULL
);
ALTER TABLE [dbo].[window] ADD PRIMARY KEY ([UID]);

CREATE TABLE [dbo].[window_business] (
	[BIZ_UID] [int] NOT NULL,
	[WIN_UID] [int] NOT NULL,
	[PRIORITY] [int] NULL
);
ALTER TABLE [dbo].[window_business] ADD PRIMARY KEY ([BIZ_UID], [WIN_UID]);

CREATE TABLE [dbo].[employee] (
	[UID] [int] IDENTITY(1,1) NOT NULL,
	[ID] [nvarchar](20) NULL,
	[NAME] [nvarchar](50) NULL,
	[IMAGE] [nvarchar](255) NULL
);
ALTER TABLE [dbo].[employee] ADD PRIMARY KEY ([UID]);

CREATE TABLE [dbo].[ticket] (
	[UID] [int] IDENTITY(1,1) NOT NULL,
	[TKT_ID] [nvarchar](20) NULL,
	[TKT_DATE] [date] NULL,
	[TKT_TIME] [time](0) NULL,
	[WIN_ID] [int] NULL,
	[BIZ_UID] [int] NULL,
	[EMP_UID] [int] NULL,
	[START_TIME] [datetime] NULL,
	[END_TIME] [datetime] NULL,
	[RANK] [int] NULL,
	[STATUS] [int] NULL
);
ALTER TABLE [dbo].[ticket] ADD PRIMARY KEY ([UID]);

CREATE TABLE [dbo].[ticket_log] (
	[UID] [bigint] NOT NULL,
	[TKT_ID] [nvarchar](20) NULL,
	[TKT_DATE] [date] NULL,
	[TKT_TIME] [time](0) NULL,
	[WIN_ID] [nvarchar](20) NULL,
	[BIZ_UID] [int] NULL,
	[BIZ_PREFIX] [nvarchar](20) NULL,
	[BIZ_NAME] [nvarchar](50) NULL,
	[EMP_UID] [int] NULL,
	[EMP_ID] [nvarchar](20) NULL,
	[EMP_NAME] [nvarchar](50) NULL,
	[START_TIME] [datetime] NULL,
	[END_TIME] [datetime] NULL,
	[RANK] [int] NULL,
	[STATUS] [int] NULL
);
ALTER TABLE [dbo].[ticket_log] ADD PRIMARY KEY ([UID]);

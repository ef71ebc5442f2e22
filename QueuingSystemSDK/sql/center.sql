-- Central database of the API handlers (QueuingSystemSDK.Entity.Center, tenant "center").

CREATE TABLE [dbo].[tax_unit] (
	[id] [nvarchar](50) NOT NULL,
	[name] [nvarchar](100) NULL,
	[govt_code] [nvarchar](50) NULL,
	[govt_name] [nvarchar](100) NULL,
	[address] [nvarchar](255) NULL,
	[database_ip] [nvarchar](50) NULL,
	[ip] [nvarchar](50) NULL
);
ALTER TABLE [dbo].[tax_unit] ADD PRIMARY KEY ([id]);

CREATE TABLE [dbo].[biz_things] (
	[unit_code] [nvarchar](50) NOT NULL,
	[biz_code] [nvarchar](50) NOT NULL,
	[things_uid] [int] NOT NULL,
	[business_uid] [int] NOT NULL
);
ALTER TABLE [dbo].[biz_things] ADD PRIMARY KEY ([unit_code], [biz_code]);

CREATE TABLE [dbo].[ticket_book] (
	[uid] [int] IDENTITY(1,1) NOT NULL,
	[id] [nvarchar](50) NOT NULL,
	[things_uid] [int] NULL,
	[business_uid] [int] NULL,
	[date] [date] NULL,
	[time_start] [datetime] NULL,
	[time_end] [datetime] NULL,
	[expire_time] [datetime] NULL,
	[origin_identify_uid] [int] NULL,
	[name] [nvarchar](50) NULL,
	[id_code] [nvarchar](30) NULL,
	[phone] [nvarchar](20) NULL,
	[tax_code] [nvarchar](30) NULL,
	[company_name] [nvarchar](100) NULL,
	[verify_code] [nvarchar](10) NULL
);
ALTER TABLE [dbo].[ticket_book] ADD PRIMARY KEY ([uid]);

CREATE TABLE [dbo].[roles] (
	[role_id] [int] NOT NULL,
	[role_name] [nvarchar](50) NULL
);
ALTER TABLE [dbo].[roles] ADD PRIMARY KEY ([role_id]);

CREATE TABLE [dbo].[users] (
	[user_uid] [int] IDENTITY(1,1) NOT NULL,
	[username] [nvarchar](50) NULL,
	[unit_code] [nvarchar](50) NULL,
	[role_id] [int] NULL,
	[is_deleted] [bit] NOT NULL DEFAULT ((0))
);
ALTER TABLE [dbo].[users] ADD PRIMARY KEY ([user_uid]);
